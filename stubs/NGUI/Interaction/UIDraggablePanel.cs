// Stands in for NGUI 2.x UIDraggablePanel (with the game's VALVAVIO_Reposition): a scroll view that keeps how far it was moved.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	// Which axes may be dragged (0 switches an axis off).
	public Vector3 scale = new Vector3(1f, 1f, 0f);

	[System.NonSerialized] UIPanel mPanel;
	[System.NonSerialized] Vector3 mMoved;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			return mPanel;
		}
	}

	// How far the content was scrolled since the last reset.
	public Vector3 moved
	{
		get { return mMoved; }
	}

	public void MoveRelative (Vector3 relative)
	{
		mMoved += relative;
	}

	// Back to the top-left of the content.
	public void ResetPosition ()
	{
		mMoved = Vector3.zero;
	}

	// Lays out the grids and tables inside again, then goes back to the top.
	public void VALVAVIO_Reposition ()
	{
		UIGrid[] grids = GetComponentsInChildren<UIGrid>();
		for (int i = 0; i < grids.Length; ++i) grids[i].Reposition();
		UITable[] tables = GetComponentsInChildren<UITable>();
		for (int i = 0; i < tables.Length; ++i) tables[i].Reposition();
		ResetPosition();
	}
}
