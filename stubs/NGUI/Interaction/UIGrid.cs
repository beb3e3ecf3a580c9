// Stands in for NGUI 2.x UIGrid (with the game's LazyReposition): places its children in cells, row by row or column by column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] int mLazyFrames = 0;

	void Start ()
	{
		mStarted = true;
		Reposition();
	}

	void Update ()
	{
		if (mLazyFrames > 0 && --mLazyFrames == 0) repositionNow = true;
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Repositions a frame later, once the children destroyed meanwhile are gone.
	public void LazyReposition ()
	{
		mLazyFrames = 2;
	}

	// The children a grid or table places (only the active ones when hideInactive), by name when sorted.
	internal static List<Transform> ChildList (Transform parent, bool hideInactive, bool sorted)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorted) list.Sort(delegate (Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
		return list;
	}

	public void Reposition ()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}

		List<Transform> list = ChildList(transform, hideInactive, sorted);

		int x = 0, y = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float z = t.localPosition.z;
			int col = (arrangement == Arrangement.Horizontal) ? x : y;
			int row = (arrangement == Arrangement.Horizontal) ? y : x;
			t.localPosition = new Vector3(cellWidth * col, row == 0 ? 0f : -cellHeight * row, z);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
