// Stands in for NGUI 2.x UIInput: the typed text, shown by its label (the default text when empty).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The label that shows the text; a scene gives it (a child label otherwise).
	public UILabel label;

	[SerializeField] string mText = "";
	[SerializeField] string mDefaultText = "";
	[System.NonSerialized] string mShown;

	public string text
	{
		get
		{
			UILabel lbl = GetLabel();
			if (mShown == null) mShown = "";
			// The game also writes the label directly; that text wins.
			if (lbl != null && lbl.text != mShown)
			{
				mText = lbl.text;
				mShown = lbl.text;
			}
			return mText;
		}
		set
		{
			mText = value ?? "";
			UILabel lbl = GetLabel();
			if (lbl != null)
			{
				mShown = string.IsNullOrEmpty(mText) ? mDefaultText : mText;
				lbl.text = mShown;
			}
		}
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			UILabel lbl = GetLabel();
			if (lbl != null && string.IsNullOrEmpty(text))
			{
				mShown = value ?? "";
				lbl.text = mShown;
			}
			mDefaultText = value ?? "";
		}
	}

	UILabel GetLabel ()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		return label;
	}
}
