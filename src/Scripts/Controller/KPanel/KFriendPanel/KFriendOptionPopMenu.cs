/*
 * Context menu for one row of the friend list. OpenPopMenu localizes the button labels, shows only
 * the buttons that fit the row's FriendState, and moves the menu onto the row. Most buttons store
 * a request type in mConFriendNetRequestType and send FRIEND_NET_REQUEST through the friend
 * panel's connect panel. GNID_FRIEND_NET_REQUEST builds the body from that type and mFriendGrid,
 * and NCDCallback_FRIEND_NET_REQUEST updates the friend panel's cache for the type echoed back.
 * mFriendGrid must stay set from the click until the reply arrives, because ClosePanel clears it.
 * PK, email and view character do not use the shared request.
 */
using UnityEngine;

public class KFriendOptionPopMenu : MonoBehaviour
{
	public KFriendPanel mFriendPanel;
	public UIGrid mGrid;

	public UIButton mButton_AcceptFriendRequest;
	public UIButton mButton_CancleFriendRequest;
	public UIButton mButton_Delete;
	public UIButton mButton_PK;
	public UIButton mButton_RefuseFriendRequest;
	public UIButton mButton_Send_email;
	public UIButton mButton_SendFriendRequest;
	public UIButton mButton_SetFriendOutBlackList;
	public UIButton mButton_SetFriendToBlackList;
	public UIButton mButton_ViewChar;

	public KSendFriendMessageSubPanel mSendFriendMessageSubPanel;

	/// <summary>
	/// The row the menu was opened for. The request builder, the reply handler and the PK, email
	/// and view buttons all read it.
	/// </summary>
	KFriendGrid mFriendGrid;
	/// <summary>
	/// True only when the open row is IS_FRIEND. View character reads it to choose the button shown
	/// in the character view.
	/// </summary>
	bool mIsClickMyFriend = false;
	/// <summary>
	/// Each button sets this before Connect, and the request builder reads it when the request is
	/// sent.
	/// </summary>
	KFriendPanel.FriendNetRequestType mConFriendNetRequestType;

	public void OpenPopMenu ( KFriendGrid friendGrid , KConnectPanel connectPanel, Vector3 off )
	{
		gameObject.SetActive ( true );
		Transform gridTransform = transform.FindChild ("Grid");
		// The label list and the key list at the next statement are written in the same order, one
		// key for each button label, so a new button needs an entry in both at the same position.
		UILabel[] labels = new UILabel[]{
			gridTransform.FindChild ("0_Button_CancleFriendRequest").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("0_Button_ViewChar").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("1_Button_AcceptFriendRequest").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("1_Button_SendFriendRequest").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("2_Button_RefuseFriendRequest").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("3_Button_PK").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("4_Button_Send_email").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("6_Button_Delete").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("7_Button_SetFriendOutBlackList").GetComponentInChildren<UILabel>(),
			gridTransform.FindChild ("7_Button_SetFriendToBlackList").GetComponentInChildren<UILabel>()
		};
		string[] keys = new string[]{
			"S_CANCLE_FRIEND_REQUEST",
			"S_VIEW_CHARACTER",
			"S_ACCEPT_FRIEND_REQUEST",
			"S_ADD_FRIEND",
			"S_REFUSE_TARGET",
			"S_PK",
			"S_EMAIL",
			"S_DELETE_FRIEND",
			"S_CANCLE_BLACK_LIST",
			"S_PUT_INTO_BLACK_LIST"
		};
		KMulLanguage.sSetLabelText ( labels , keys);

		mFriendGrid = friendGrid;
		// Every button is hidden first, so buttons from the last opened row do not carry over.
		// Then PK is hidden again, View character is turned on for every state, and the switch
		// turns on the state's own buttons.
		SetAllButtonInActive ();
		mIsClickMyFriend = false;
		mButton_PK.gameObject.SetActive ( false );
		mButton_ViewChar.gameObject.SetActive ( true );

		switch ( mFriendGrid.mFriendInfo.mState )
		{
			// A row in the other player's black list gets no extra buttons, so only View character
			// shows. A state with no case here behaves the same way.
			case FriendState.IN_OPPOSITE_BLACK_LIST:
			
				break;

			case FriendState.IN_SELF_BLACK_LILST:
				mButton_SetFriendOutBlackList.gameObject.SetActive ( true );
				break;
	
			case FriendState.IS_FRIEND:
				mButton_Delete.gameObject.SetActive ( true );
				mButton_Send_email.gameObject.SetActive ( true );
				mButton_SetFriendToBlackList.gameObject.SetActive ( true );
				mButton_PK.gameObject.SetActive ( true );
				mIsClickMyFriend = true;
				break;

			case FriendState.OPPOSITE_FRD_REQUEST_SENDED:
				mButton_AcceptFriendRequest.gameObject.SetActive ( true );
				mButton_RefuseFriendRequest.gameObject.SetActive ( true );
				break;

			case FriendState.SELF_FRD_REQUEST_SENDED:
				mButton_CancleFriendRequest.gameObject.SetActive ( true );
				break;

			case FriendState.NOT_RELATION:
				mButton_SendFriendRequest.gameObject.SetActive ( true );
				break;
		}
		// Only x and y are taken from the row's world position, so the menu keeps its own depth.
		// The off offset is then added in local space.
		Vector3 wp = friendGrid.transform.position;
		Vector3 lp = this.transform.position;
		lp.x = wp.x;
		lp.y = wp.y;
		this.transform.position = lp;
		this.transform.localPosition+=off;
		// The grid is laid out again because the set of active buttons has just changed.
		// repositionNow also asks for another layout on the next update.
		mGrid.Reposition ();
		mGrid.repositionNow = true;
	}

	void SetAllButtonInActive ()
	{
		mButton_AcceptFriendRequest.gameObject.SetActive ( false );
		mButton_CancleFriendRequest.gameObject.SetActive ( false );
		mButton_Delete.gameObject.SetActive ( false );
		mButton_PK.gameObject.SetActive ( false );
		mButton_RefuseFriendRequest.gameObject.SetActive ( false );
		mButton_Send_email.gameObject.SetActive ( false );
		mButton_SendFriendRequest.gameObject.SetActive ( false );
		mButton_SetFriendOutBlackList.gameObject.SetActive ( false );
		mButton_SetFriendToBlackList.gameObject.SetActive ( false );
		mButton_ViewChar.gameObject.SetActive ( false );
	}

	void Awake ()
	{
		// A click on the menu's own object, outside any button, closes it.
		UIEventListener.Get ( gameObject ).onClick = ClosePanel;

		UIEventListener.Get ( mButton_AcceptFriendRequest.gameObject ).onClick = BtnCallback_AcceptFriendRequest;
		UIEventListener.Get ( mButton_CancleFriendRequest.gameObject ).onClick = BtnCallback_CancleFriendRequest;
		UIEventListener.Get ( mButton_Delete.gameObject ).onClick = BtnCallback_Delete;
		UIEventListener.Get ( mButton_PK.gameObject ).onClick = BtnCallback_PK;
		UIEventListener.Get ( mButton_RefuseFriendRequest.gameObject ).onClick = BtnCallback_RefuseFriendRequest;
		UIEventListener.Get ( mButton_Send_email.gameObject ).onClick = BtnCallback_Send_email;
		UIEventListener.Get ( mButton_SendFriendRequest.gameObject ).onClick = BtnCallback_SendFriendRequest;
		UIEventListener.Get ( mButton_SetFriendOutBlackList.gameObject ).onClick = BtnCallback_SetFriendOutBlackList;
		UIEventListener.Get ( mButton_SetFriendToBlackList.gameObject ).onClick = BtnCallback_SetFriendToBlackList;
		UIEventListener.Get ( mButton_ViewChar.gameObject ).onClick = BtnCallback_ViewChar;
	}

	public void ClosePanel ( GameObject obj )
	{
		gameObject.SetActive ( false );
		mFriendGrid = null;
	}

	public void ClosePanel ()
	{
		ClosePanel ( null );
	}

	void BtnCallback_AcceptFriendRequest ( GameObject obj )
	{
		mConFriendNetRequestType = KFriendPanel.FriendNetRequestType.ACCEPT_FRIEND_REQUEST;
		mFriendPanel.mConnectPanel.Connect ( NetAction.FRIEND_NET_REQUEST , GNID_FRIEND_NET_REQUEST , NCDCallback_FRIEND_NET_REQUEST , ClosePanel );
	}

	void BtnCallback_CancleFriendRequest ( GameObject obj )
	{
		mConFriendNetRequestType = KFriendPanel.FriendNetRequestType.CANCLE_FRIEND_REQUEST;
		mFriendPanel.mConnectPanel.Connect ( NetAction.FRIEND_NET_REQUEST , GNID_FRIEND_NET_REQUEST , NCDCallback_FRIEND_NET_REQUEST , ClosePanel );
	}

	void BtnCallback_Delete ( GameObject obj )
	{
		mConFriendNetRequestType = KFriendPanel.FriendNetRequestType.DELETE_FRIEND;
		mFriendPanel.mConnectPanel.Connect ( NetAction.FRIEND_NET_REQUEST , GNID_FRIEND_NET_REQUEST , NCDCallback_FRIEND_NET_REQUEST , ClosePanel );
	}

	void BtnCallback_PK ( GameObject obj )
	{
		// This uses the core manager's connect panel and starts the battle with the row's uid. The
		// menu is not closed here.
		SKBattleDataManager.StartFriend ( KCoreManager.GetInst ().mConnectPanel , mFriendGrid.mFriendInfo.mChar_uid );
	}

	void BtnCallback_RefuseFriendRequest ( GameObject obj )
	{
		mConFriendNetRequestType = KFriendPanel.FriendNetRequestType.REFUSE_FRIEND_REQUEST;
		mFriendPanel.mConnectPanel.Connect ( NetAction.FRIEND_NET_REQUEST , GNID_FRIEND_NET_REQUEST , NCDCallback_FRIEND_NET_REQUEST , ClosePanel );
	}

	void BtnCallback_Send_email ( GameObject obj )
	{
		mSendFriendMessageSubPanel.OpenPanel ( mFriendGrid.mFriendInfo.mChar_uid , mFriendGrid.mFriendInfo.mNickName );
		// The sub-panel gets its uid and name before ClosePanel clears mFriendGrid, so this order
		// must stay.
		ClosePanel ();
	}

	void BtnCallback_SendFriendRequest ( GameObject obj )
	{
		mConFriendNetRequestType = KFriendPanel.FriendNetRequestType.SEND_FRINED_REQUEST;
		mFriendPanel.mConnectPanel.Connect ( NetAction.FRIEND_NET_REQUEST , GNID_FRIEND_NET_REQUEST , NCDCallback_FRIEND_NET_REQUEST , ClosePanel );
	}

	void BtnCallback_SetFriendOutBlackList ( GameObject obj )
	{
		mConFriendNetRequestType = KFriendPanel.FriendNetRequestType.SET_FRIEND_OUT_BLACK_LIST;
		mFriendPanel.mConnectPanel.Connect ( NetAction.FRIEND_NET_REQUEST , GNID_FRIEND_NET_REQUEST , NCDCallback_FRIEND_NET_REQUEST , ClosePanel );	
	}

	void BtnCallback_SetFriendToBlackList ( GameObject obj )
	{
		mConFriendNetRequestType = KFriendPanel.FriendNetRequestType.SET_FRIEND_TO_BLACK_LIST;
		mFriendPanel.mConnectPanel.Connect ( NetAction.FRIEND_NET_REQUEST , GNID_FRIEND_NET_REQUEST , NCDCallback_FRIEND_NET_REQUEST , ClosePanel );
	}

	void BtnCallback_ViewChar ( GameObject obj )
	{
		// The character view shows an add-friend button unless the row was already a friend, in
		// which case it shows PK.
		EquipViewScript.ButtonType bft = EquipViewScript.ButtonType.AddFriend;
		if ( mIsClickMyFriend )
		{
			bft = EquipViewScript.ButtonType.PK;
		}

		KCoreManager.GetInst ().mCharInfoPanelManager.equipView.InitEquipView ( mFriendGrid.mFriendInfo.mChar_uid , bft );

		ClosePanel ();
	}

	string GNID_FRIEND_NET_REQUEST ()
	{
		SimpleJSON.JSONClass respObject = new SimpleJSON.JSONClass();
		// The request type goes as its integer enum value, together with the row's uid as
		// opposite_char_uid.
		respObject["type"].AsInt = ( int ) mConFriendNetRequestType;
		respObject["opposite_char_uid" ].AsLong = mFriendGrid.mFriendInfo.mChar_uid;
		return respObject.ToJsonString();
	}
	
	void NCDCallback_FRIEND_NET_REQUEST ( LitJson.JsonData jsonData )
	{
		// The branch follows the type in the reply, not mConFriendNetRequestType.
		KFriendPanel.FriendNetRequestType frienNetRequestType = ( KFriendPanel.FriendNetRequestType ) jsonData["type"].toInt ();
		// If the reply has no opposite_char_uid, the branches that use this value pass 0 to the
		// cache.
		long oppo_char_uid = 0;

		if ( jsonData.Contains ("opposite_char_uid"))
		{
			oppo_char_uid = jsonData["opposite_char_uid"].toLong ();
		}

		switch ( frienNetRequestType)
		{
			case KFriendPanel.FriendNetRequestType.ACCEPT_FRIEND_REQUEST:
				mFriendPanel.mConnectPanel.mSimpleMessageDialog.SimpleShow ( KMulLanguage.sGetText ( "S_K_FRIEND_PANEL_HINT_1" ) );
				mFriendPanel.UpdateMyFriendCacheData ( oppo_char_uid , FriendState.IS_FRIEND );
				break;

			case KFriendPanel.FriendNetRequestType.CANCLE_FRIEND_REQUEST:
				mFriendPanel.mConnectPanel.mSimpleMessageDialog.SimpleShow ( KMulLanguage.sGetText ( "S_K_FRIEND_PANEL_HINT_2" ) );
				// Cancel uses the row's uid rather than the uid from the reply.
				mFriendPanel.DeleteFriendCacheData ( mFriendGrid.mFriendInfo.mChar_uid );
				break;

			case KFriendPanel.FriendNetRequestType.REFUSE_FRIEND_REQUEST:
				// Refusing removes the entry without showing a message.
				mFriendPanel.DeleteFriendCacheData ( oppo_char_uid );
				break;

			case KFriendPanel.FriendNetRequestType.SEND_FRINED_REQUEST:
				mFriendPanel.mConnectPanel.mSimpleMessageDialog.SimpleShow ( KMulLanguage.sGetText ( "S_K_FRIEND_PANEL_HINT_3" ) );

				// The new cache entry copies the row's uid, hero and name with state
				// SELF_FRD_REQUEST_SENDED, so opening the menu on that row again shows only Cancel
				// and View character.
				FriendSimpleInfo friendSimpleInfo = new FriendSimpleInfo ();
				friendSimpleInfo.mChar_uid = mFriendGrid.mFriendInfo.mChar_uid;
				friendSimpleInfo.mHeroID = mFriendGrid.mFriendInfo.mHeroID;
				friendSimpleInfo.mNickName = mFriendGrid.mFriendInfo.mNickName;
				friendSimpleInfo.mState = FriendState.SELF_FRD_REQUEST_SENDED;

				mFriendPanel.AddMyFriendCacheData ( friendSimpleInfo );

				break;

			case KFriendPanel.FriendNetRequestType.SET_FRIEND_OUT_BLACK_LIST:
				mFriendPanel.mConnectPanel.mSimpleMessageDialog.SimpleShow ( KMulLanguage.sGetText ( "S_K_FRIEND_PANEL_HINT_4" ) );
				mFriendPanel.DeleteFriendCacheData ( oppo_char_uid );
				break;

			case KFriendPanel.FriendNetRequestType.SET_FRIEND_TO_BLACK_LIST:
				mFriendPanel.UpdateMyFriendCacheData ( oppo_char_uid , FriendState.IN_SELF_BLACK_LILST );
				mFriendPanel.mConnectPanel.mSimpleMessageDialog.SimpleShow ( KMulLanguage.sGetText ( "S_K_FRIEND_PANEL_HINT_5" ) );
				break;

			case KFriendPanel.FriendNetRequestType.DELETE_FRIEND:
				mFriendPanel.DeleteFriendCacheData ( oppo_char_uid );
				mFriendPanel.mConnectPanel.mSimpleMessageDialog.SimpleShow ( KMulLanguage.sGetText ( "S_K_FRIEND_PANEL_HINT_6" ) );
				break;

		}
		// The reply also goes to the global cache. ClosePanel runs last because it nulls
		// mFriendGrid, which the switch above still reads.
		ValvaVio_Caches.sInitCacheData ( jsonData );
		ClosePanel();
	}
}
