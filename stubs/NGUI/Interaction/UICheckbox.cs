// Stands in for NGUI 2.x UICheckbox: a box that a click checks or unchecks.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;

	[System.NonSerialized] bool mChecked;
	[System.NonSerialized] bool mInit;

	public bool isChecked
	{
		get { if (!mInit) { mInit = true; mChecked = startsChecked; } return mChecked; }
		set { mInit = true; mChecked = value; }
	}

	void OnClick ()
	{
		if (enabled) isChecked = !isChecked;
	}
}
