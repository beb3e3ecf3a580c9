// Stands in for NGUI 2.x UILabel: keeps its text, font and line width, and measures itself with the font.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mLineWidth = 0;
	[System.NonSerialized] UIFont mFont;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public UIFont font
	{
		// With no font set, this stub gives a shared default font; NGUI's label gives null.
		get { return mFont != null ? mFont : UIFont.sGetDefault(); }
		set { mFont = value; }
	}

	// Wrap width in pixels; 0 means no wrapping.
	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; }
	}

	// Printed size in ems (the transform's scale is the font size in pixels).
	public override Vector2 relativeSize
	{
		get
		{
			float scale = transform.localScale.x;
			float wrap = (mLineWidth > 0 && scale > 0f) ? mLineWidth / scale : 0f;
			Vector2 size = UIFont.sMeasure(mText, true, wrap);
			if (size.x == 0f) size.x = 1f;
			if (size.y == 0f) size.y = 1f;
			return size;
		}
	}

	// Printed width in pixels.
	public float Width
	{
		get { return relativeSize.x * transform.localScale.x; }
	}

	// Printed height in pixels.
	public float Height
	{
		get { return relativeSize.y * transform.localScale.y; }
	}
}
