/*
 * Shows another player's character card. OpenPanel stores the target uid, the callback and the
 * button mode, then requests the character info. The panel becomes visible only when
 * NCDCallback_GetNetFriendCharInfo handles the response: it builds the hero model, fills the name
 * and attribute labels, then calls the stored callback. The action button then sends a friend
 * request or starts a friend battle, depending on mButtonType, and closing the panel releases the
 * hero model.
 */
using UnityEngine;
using System.Text;
using LitJson;
using SimpleJSON;

public class KNetFriendCharInfoSubPanel : MonoBehaviour
{
	/// <summary>
	/// NONE hides the action button, AddFriend labels it for a friend request and PK labels it for
	/// a battle.
	/// </summary>
	public enum ButtonType
	{
		NONE,
		AddFriend,
		PK,
	}

	private ButtonType		mButtonType;

	public UIButton			mButton_Close;
	public UIButton			mButton_PK;

	public UILabel			mLabel_R_NameData;
	public UILabel			mLabel_R1Data;
	public UILabel			mLabel_R2Data;

	public GameObject		mCharPos;

	public KConnectPanel	mConnectPanel;

	private CommCallback	mCommCallback;
	private long			mFriendCharUID;

	public SKHeroObjBase	mSKHeroObj;
	public SKHeroData		mSKHeroData;
	void	Awake()
	{
		UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
		UIEventListener.Get(mButton_PK.gameObject).onClick = BtnCallback_PK;
	}

	public void OpenPanel(long f_char_uid, CommCallback successCallback, ButtonType type)
	{
		mButtonType				= type;
		mFriendCharUID			= f_char_uid;
		mCommCallback			= successCallback;

		// GNID_GetNetFriendCharInfo reads mFriendCharUID to build the request, which is why the
		// fields are assigned before this call.
		mConnectPanel.Connect(NetAction.GET_NET_FRIEND_CHAR_INFO, GNID_GetNetFriendCharInfo, NCDCallback_GetNetFriendCharInfo);
	}
	
	void	BtnCallback_Close(GameObject obj)
	{
		gameObject.SetActive(false);

		// Release expects the model that the info response created. Dropping both references
		// afterwards makes the next response build a fresh model.
		mSKHeroObj.Release();
		mSKHeroObj				= null;
		mSKHeroData				= null;
	}

	void	ClosePanel()
	{
		// This method has no parameter, so it can be passed to Connect as a callback.
		BtnCallback_Close(null);
	}

	void	BtnCallback_PK(GameObject obj)
	{
		if(mButtonType == ButtonType.AddFriend)
		{
			// ClosePanel goes in as the extra callback of this request, and the success handler
			// also closes the panel after showing its hint.
			mConnectPanel.Connect(NetAction.FRIEND_NET_REQUEST, GNID_FRIEND_NET_REQUEST, NCDCallback_FRIEND_NET_REQUEST, ClosePanel);
		}
		else if(mButtonType == ButtonType.PK)
		{
			SKBattleDataManager.StartFriend(mConnectPanel, mFriendCharUID);
		}
	}
	
	void NCDCallback_FRIEND_NET_REQUEST(JsonData jsonData)
	{
		mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_K_FRIEND_PANEL_HINT_7"));
		BtnCallback_Close(null);
	}
	
	string	GNID_FRIEND_NET_REQUEST()
	{
		JSONClass jsonClass					= new JSONClass();
		jsonClass["type"].AsInt				= 0; 	// 0: 好友申请
		jsonClass["opposite_char_uid"].AsLong = mFriendCharUID;		// 目标好友的uid
		
		return jsonClass.ToJsonString();
	}

	string GNID_GetNetFriendCharInfo ()
	{
		JSONClass jsonClass		= new JSONClass();
		jsonClass["f_char_uid"].AsLong = mFriendCharUID;
		return jsonClass.ToJsonString();
	}

	void	NCDCallback_GetNetFriendCharInfo(JsonData jsonData)
	{
		gameObject.SetActive(true);
		mButton_PK.gameObject.SetActive(true);

		if(mButtonType == ButtonType.AddFriend)
		{
			mButton_PK.GetComponentInChildren<UILabel>().text		= KMulLanguage.sGetText("S_K_FRIEND_PANEL_HINT_8");
		}
		else if(mButtonType == ButtonType.PK)
		{
			mButton_PK.GetComponentInChildren<UILabel>().text		= KMulLanguage.sGetText("S_K_FRIEND_PANEL_HINT_9");
		}
		else
		{
			mButton_PK.gameObject.SetActive(false);
		}
		mLabel_R1Data.panel.Refresh();

		// The model is parented under mCharPos on the GameUI layer, at local origin and unit
		// scale.
		mSKHeroData									= new SKHeroData(jsonData["hero_data"]);
		mSKHeroObj									= new SKHeroObjBase(this, mSKHeroData.hero_id, mSKHeroData.weapon_id);
		mSKHeroObj.SetActive(true);
		mSKHeroObj.SetLayer("GameUI");
		mSKHeroObj.SetParent(mCharPos.transform);
		mSKHeroObj.SetTransform(Vector3.zero, new Vector3(1f, 1f, 1f));
		
		StringBuilder left							= new StringBuilder();
		left.Append(jsonData["encoded_char_uid"].toString());
		left.Append("\n");
		left.Append(mSKHeroData.char_name);
		left.Append("\n");
		left.Append(mSKHeroData.hero_name);
		left.Append("\n");
		// The level is shown as char_level plus one, so a stored 0 displays as 1. Each colour
		// prefix is closed by NGUI's "[-]" tag.
		left.Append(KGameDefine.LABEL_COLOR_LEVEL + (mSKHeroData.char_level + 1) + "[-]");
		mLabel_R_NameData.text						= KGameDefine.LABEL_COLOR_CHAR_NAME + left.ToString() + "[-]";
		
		StringBuilder right							= new StringBuilder();
		right.Append(mSKHeroData.hp);
		right.Append("\n");
		right.Append(mSKHeroData.sp);
		right.Append("\n");
		right.Append(mSKHeroData.att_min + "-" + mSKHeroData.att_max);
		right.Append("\n");
		right.Append(mSKHeroData.speed);
		right.Append("\n");
		right.Append(mSKHeroData.hit);
		right.Append("\n");
		right.Append(mSKHeroData.brk);		// 破击率
		right.Append("\n");
		right.Append(mSKHeroData.pierce);		// 穿透率
		right.Append("\n");
		right.Append(mSKHeroData.crit);
		// The values form one newline-separated row each, in fixed order: hp, sp, the attack range
		// as "min-max", speed, hit, brk, pierce, crit.
		mLabel_R1Data.text	= KGameDefine.LABEL_COLOR_ATTR_DATA + right.ToString() + "[-]";
		
		StringBuilder right_2						= new StringBuilder();
		right_2.Append(mSKHeroData.evade);
		right_2.Append("\n");
		right_2.Append(mSKHeroData.defence);
		right_2.Append("\n");
		right_2.Append(mSKHeroData.block);
		right_2.Append("\n");
		right_2.Append(mSKHeroData.tough);
		right_2.Append("\n");
		mLabel_R2Data.text							= KGameDefine.LABEL_COLOR_ATTR_DATA + right_2.ToString() + "[-]";
	
		// The caller's callback runs only after a successful info response and after everything is
		// displayed.
		if(mCommCallback != null)
		{
			mCommCallback();
		}
	}
}
