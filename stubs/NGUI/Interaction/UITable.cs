// Stands in for NGUI 2.x UITable: stacks its children by their size, in columns when asked.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = new Vector2(0f, 0f);
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;

	[System.NonSerialized] bool mStarted = false;

	void Start ()
	{
		mStarted = true;
		Reposition();
	}

	void LateUpdate ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition ()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}

		List<Transform> list = UIGrid.ChildList(transform, hideInactive, sorted);

		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			Vector2 size = SizeOf(t);
			t.localPosition = new Vector3(x + padding.x, -y - padding.y, t.localPosition.z);

			if (size.y + padding.y * 2f > rowHeight) rowHeight = size.y + padding.y * 2f;
			x += size.x + padding.x * 2f;
			if (columns <= 0 || ++col >= columns)
			{
				col = 0;
				x = 0f;
				y += rowHeight;
				rowHeight = 0f;
			}
		}
	}

	// Pixel size of a child: the largest of its widgets.
	static Vector2 SizeOf (Transform t)
	{
		// Takes only the biggest widget extent and ignores where the widgets sit; NGUI measures
		// the combined bounds of all widgets under the child.
		float w = 0f, h = 0f;
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i)
		{
			Vector2 rel = widgets[i].relativeSize;
			Vector3 scale = widgets[i].transform.localScale;
			if (rel.x * scale.x > w) w = rel.x * scale.x;
			if (rel.y * scale.y > h) h = rel.y * scale.y;
		}
		return new Vector2(w, h);
	}
}
