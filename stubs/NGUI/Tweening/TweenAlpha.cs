// Stands in for NGUI 2.x TweenAlpha: fades the widget (or the panel) of its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[System.NonSerialized] UIWidget mWidget;
	[System.NonSerialized] UIPanel mPanel;

	public float alpha
	{
		get
		{
			Find();
			if (mWidget != null) return mWidget.alpha;
			return (mPanel != null) ? mPanel.alpha : 0f;
		}
		set
		{
			Find();
			if (mWidget != null) mWidget.alpha = value;
			else if (mPanel != null) mPanel.alpha = value;
		}
	}

	void Find ()
	{
		if (mWidget != null || mPanel != null) return;
		mPanel = GetComponent<UIPanel>();
		mWidget = GetComponent<UIWidget>();
		if (mWidget == null && mPanel == null) mWidget = GetComponentInChildren<UIWidget>();
	}

	protected override void OnUpdate (float factor, bool isFinished)
	{
		alpha = from * (1f - factor) + to * factor;
	}
}
