// Stands in for NGUI 2.x UIPanel: keeps its alpha and clip range; there is nothing to redraw.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange = new Vector4(0f, 0f, 0f, 0f);

	/// <summary>
	/// Does nothing here; NGUI's panel rebuilds its draw calls at once.
	/// </summary>
	public void Refresh () { }

	// The nearest panel at or above t; a new one on the root when there is none, as NGUI does.
	public static UIPanel Find (Transform t)
	{
		Transform root = t;
		for (Transform p = t; p != null; p = p.parent)
		{
			UIPanel panel = p.GetComponent<UIPanel>();
			if (panel != null) return panel;
			root = p;
		}
		return root.gameObject.AddComponent<UIPanel>();
	}
}
