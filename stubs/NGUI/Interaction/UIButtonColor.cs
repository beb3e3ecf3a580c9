// Stands in for NGUI 2.x UIButtonColor: the widget a button tints and its normal colour.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	// The object whose widget is tinted; its own object when none is given.
	[System.NonSerialized] public GameObject tweenTarget;

	[System.NonSerialized] protected bool mInitDone;
	[System.NonSerialized] protected UIWidget mWidget;
	[System.NonSerialized] protected Color mDefaultColor;

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; }
	}

	protected void Init ()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget == null) mWidget = tweenTarget.GetComponentInChildren<UIWidget>();
		mDefaultColor = (mWidget != null) ? mWidget.color : new Color(1f, 1f, 1f, 1f);
	}

	protected void SetTargetColor (Color c)
	{
		Init();
		if (mWidget != null) mWidget.color = c;
	}
}
