// Stands in for NGUI 2.x UIWidget: the base of labels and sprites (colour, alpha, depth, pivot, panel).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = new Color(1f, 1f, 1f, 1f);
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;
	[System.NonSerialized] protected UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	// The panel drawing this widget: the nearest one up the tree, made on the root if there is none.
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = UIPanel.Find(transform);
			return mPanel;
		}
	}

	internal void ResetPanel () { mPanel = null; }

	// Size in local units, before the transform's scale.
	public virtual Vector2 relativeSize { get { return new Vector2(1f, 1f); } }

	public virtual void MakePixelPerfect () { }
}
