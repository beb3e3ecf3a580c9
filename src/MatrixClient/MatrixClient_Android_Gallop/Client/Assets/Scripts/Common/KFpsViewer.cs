/*
 * Counts rendered frames and, once more than half a second of real time has passed, turns the
 * count into a frames-per-second string that each frame copies to the label if one is assigned.
 */
using UnityEngine;

public class KFpsViewer : MonoBehaviour
{
	public UILabel _mLabel;
	private float updateInterval = 0.5F;

	private float lastInterval;
	private float frames = 0;
	private string fps_str;

	private void Start()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}

	private void Update()
	{
		++frames;
		float timeNow = Time.realtimeSinceStartup;

		if (timeNow > lastInterval + updateInterval)
		{ 
			// The rate uses the real elapsed time rather than the nominal interval; for example,
			// 31 frames over 0.52 s gives 59.615, which is shown as "FPS:59.62".
			float fps = frames / (timeNow - lastInterval);
			float ms = 1000.0f / Mathf.Max(fps, 0.00001f);
			fps_str = "FPS:" + fps.ToString("f2");
		
			frames = 0;
			lastInterval = timeNow;
		}

		if (_mLabel != null)
		{
			_mLabel.text = fps_str;
		}
	}
}
