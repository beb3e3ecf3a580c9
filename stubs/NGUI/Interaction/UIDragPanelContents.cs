// Stands in for NGUI 2.x UIDragPanelContents: marks an item that drags the scroll view it belongs to.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	// The scroll view; the nearest one up the tree when none is given.
	[System.NonSerialized] public UIDraggablePanel draggablePanel;

	void Start ()
	{
		if (draggablePanel != null) return;
		for (Transform t = transform.parent; t != null && draggablePanel == null; t = t.parent)
			draggablePanel = t.GetComponent<UIDraggablePanel>();
	}
}
