/*
 * Every frame, when set to UsedMem, writes the Mono heap's used size to the label, truncated to
 * whole megabytes by integer division.
 */
using UnityEngine;


public class KDebug_Info : MonoBehaviour
{
	public enum Info
	{
		UsedMem = 0,
	}

	public UILabel mLabel;
	public Info mInfo;
	private void Start()
	{
	}

	private void Update()
	{
		switch (mInfo)
		{ 
		case Info.UsedMem:
			mLabel.text = "MemUsed:" + Profiler.GetMonoUsedSize() / 1024 / 1024 + "M";
			break;
		}
	}

}
