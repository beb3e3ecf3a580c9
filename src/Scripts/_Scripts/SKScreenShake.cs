using UnityEngine;

/// <summary>
/// Screen shake effect by shaking the camera.
/// </summary>

public class SKScreenShake
{
	private static GameObject gObj;

	public static void SetGObj(GameObject _gObj)
	{
		gObj = _gObj;
	}

	/// <summary>
	/// SetGObj must have been called with a live object before this.
	/// </summary>
	public static void StartShakePosition(Vector3 amount, float time)
	{
		iTween.ShakePosition(gObj, iTween.Hash("amount", amount, "time", time));
	}

	public static void Release()
	{
		gObj = null;
	}

}
