// Stands in for NGUI 2.x UIButton with the game's KSetIsEnable, KSetButtonLabel and SetEnableMouseHoverOrPress.
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	[SerializeField] bool mIsEnabled = true;
	[SerializeField] bool mMouseHoverOrPress = true;

	// A disabled button takes no touch (its collider is off too).
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return mIsEnabled && (col == null || col.enabled);
		}
		set
		{
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			SetTargetColor(value ? defaultColor : disabledColor);
		}
	}

	// Enables or disables the button: touches reach it or not, and it is greyed when off.
	public void KSetIsEnable (bool enable)
	{
		isEnabled = enable;
	}

	// Sets the caption: the text of the label under the button.
	public void KSetButtonLabel (string text)
	{
		UILabel label = GetComponentInChildren<UILabel>();
		if (label != null) label.text = text;
	}

	// Switches the hover and press tint.
	public void SetEnableMouseHoverOrPress (bool enable)
	{
		mMouseHoverOrPress = enable;
	}
}
