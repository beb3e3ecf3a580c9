using UnityEngine;

/// <summary>
/// 新手引导用的拖动手指：在 from 和 to 之间反复移动，提示玩家拖动。
/// </summary>
public class GuideFinger : MonoBehaviour
{
	private const float PRESS_TIME = 0.4f;
	private const float MOVE_TIME = 1.0f;
	private const float RELEASE_TIME = 0.4f;
	private const int FINGER_DEPTH = 100;

	private static GuideFinger sInst;
	private static Transform sParent;
	private static string sLayer = "GameUI";

	public UISprite mSprite;

	private Vector3 mFrom;
	private Vector3 mTo;
	private float mTime;

	public static void SetParentAndLayer(Transform parent, string layer)
	{
		sParent = parent;
		sLayer = layer;
		if(sInst != null)
		{
			sInst.Attach();
		}
	}

	public static void FingerMove(Vector3 from, Vector3 to)
	{
		if(sInst == null)
		{
			GameObject go = KUtil.sCreateNewGameObject(sParent, sLayer);
			go.name = "GuideFinger";
			sInst = go.AddComponent<GuideFinger>();
			UIAtlas atlas = KCoreManager.sGetConnectPanel().mNewbieTeachManager.mFingerHint.atlas;
			sInst.mSprite = KUtil.sCreateUISprite(go.transform, atlas, "finger_0", FINGER_DEPTH);
			sInst.mSprite.gameObject.layer = go.layer;
		}
		sInst.mFrom = from;
		sInst.mTo = to;
		sInst.mTime = 0;
		sInst.gameObject.SetActive(true);
		sInst.Attach();
		sInst.UpdateFinger();
	}

	public static void StopFinger()
	{
		if(sInst != null)
		{
			sInst.transform.parent = null;
			Destroy(sInst.gameObject);
		}
		sInst = null;
	}

	private void Attach()
	{
		int layer = LayerMask.NameToLayer(sLayer);
		transform.parent = sParent;
		transform.localScale = Vector3.one;
		gameObject.layer = layer;
		if(mSprite != null)
		{
			mSprite.gameObject.layer = layer;
		}
	}

	void Update()
	{
		mTime += Time.deltaTime;
		if(mTime > PRESS_TIME + MOVE_TIME + RELEASE_TIME)
		{
			mTime = 0;
		}
		UpdateFinger();
	}

	// 按下 -> 拖到目标 -> 松开，循环。
	private void UpdateFinger()
	{
		Vector3 pos;
		string sprName;
		if(mTime < PRESS_TIME)
		{
			pos = mFrom;
			sprName = "finger_1";
		}
		else if(mTime < PRESS_TIME + MOVE_TIME)
		{
			pos = Vector3.Lerp(mFrom, mTo, (mTime - PRESS_TIME) / MOVE_TIME);
			sprName = "finger_1";
		}
		else
		{
			pos = mTo;
			sprName = "finger_0";
		}

		transform.localPosition = pos;
		if(mSprite.spriteName != sprName)
		{
			mSprite.spriteName = sprName;
			mSprite.MakePixelPerfect();
		}
	}
}
