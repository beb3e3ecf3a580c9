// Stands in for NGUI 2.x NGUITools: the sound volume and the "parent changed" notice.
using UnityEngine;

public static class NGUITools
{
	static float sVolume = 1f;

	public static float soundVolume
	{
		get { return sVolume; }
		set { sVolume = value; }
	}

	// Tells the widgets under go that their parent changed; their panel is found again on use.
	public static void MarkParentAsChanged (GameObject go)
	{
		if (go == null) return;
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i) widgets[i].ResetPanel();
	}
}
