/*
 * One entry in the gift list. Init shows the gift's icon and name. Both the take button and the
 * detail area open the detail panel with Take as its callback and special id 1000. Take sends
 * TAKE_GIFT with this gift's id. The reply handler removes the entry, marks the inventory and pet
 * caches for reload, lowers the allowed take count, refreshes character data, closes the detail
 * panel and shows the award.
 */
using UnityEngine;

public class KGiftContentComp : MonoBehaviour
{
	public KGiftPanel mGiftPanel;
	public KIconTextureSprite mGiftIcon;
	public UILabel mLabel;
    public GameObject mTakeButton;
    public GameObject mDetailArea;

	KGiftPanel.KGiftContent mContent;

	public void Init ( KGiftPanel.KGiftContent giftContent )
	{
		mContent = giftContent;

		mGiftIcon.Init ( KGameDefine.InventoryType.CHEST , mContent.mIconID );
		mLabel.text = mContent.mGiftName;
	}

    void Awake()
    {
        UIEventListener.Get(mTakeButton).onClick = TakeButtonProc;
		UIEventListener.Get(mDetailArea).onClick = OpenPopMenu;
    }

	void TakeButtonProc ( GameObject go )
    {
		// The take button does not take the gift directly. It opens the detail panel, and the take
		// happens from that panel's button.
		OpenPopMenu ( null );
	}

	void Take ()
	{
		mGiftPanel.mConnectPanel.Connect ( NetAction.TAKE_GIFT , GNID_TakeGift , NCDCallback_TakeGift );
	}

	void OpenPopMenu ( GameObject go )
	{
		// The detail panel checks for 1000 to step and open the newbie tutorial. true allows its
		// take button, because a callback is given.
		mGiftPanel.mDetailPanel.Open ( mContent.mGiftData , mContent.mIconID , Take , true , 1000);
	}

	public void NCDCallback_TakeGift ( LitJson.JsonData jsonData )
	{
		mGiftPanel.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep ( KNewbieTeachManager.KNewbieTeach.New_ClickInnerTakeGift );

		if (jsonData.Contains("contains"))
		{
			LitJson.JsonData containData = jsonData["contains"];

            // Skill updates under "contains" are queued in the level-up frame. The frame is shown
            // only when its message list is not empty after the add, with flashing turned off
            // first.
            if (containData.Contains("skill_update"))
            {
                mGiftPanel.mConnectPanel.mLevelupFrame.addMessageList(containData["skill_update"]);
                if (mGiftPanel.mConnectPanel.mLevelupFrame.messageList.Count > 0)
                {
                    mGiftPanel.mConnectPanel.mLevelupFrame.mDontFlash = true;
                    mGiftPanel.mConnectPanel.mLevelupFrame.SetFrame();
                }
            }	
		}

		// The entry removed is the one named by taked_id in the reply, not mContent.
		long removeGiftID = jsonData["taked_id"].toLong ();
		mGiftPanel.RemoveGiftContent ( removeGiftID ); // 把礼包从礼包列表中移除

		Summer_Cache.inventoryData.mReloadFlag = true; 
		Summer_Cache.petCache.mReloadFlag = true;
		// Lowered by one for each successful reply, before the main scene updates its module hint
		// numbers.
		ValvaVio_Caches.sGiftAllowTakeNum -= 1; //礼包次数
		mGiftPanel.mMainSceneManager.UpdateModuleNumberHint ();
		
		ValvaVio_Caches.sCharData.InitByJsonData ( jsonData );

		string[] Str = null;
		
		mGiftPanel.mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach ( KNewbieTeachManager.KNewbieTeach.New_CloseGiftPanel , Str , mGiftPanel.mButton_Close.gameObject);

		//关闭详细内容面板
		mGiftPanel.mDetailPanel.Close();

		// mContent is still held by this component, so its gift data can be used for the award
		// display after the entry leaves the list.
		KAwardShowUnit.sShowAwardUnit( mContent.mGiftData );
		
		ValvaVio_Caches.sCharData.InitByJsonData ( jsonData );

		// Both panels are refreshed so the changed list is drawn again.
		mLabel.panel.Refresh();
		mGiftPanel.mDragPanel.panel.Refresh();
	}

	string GNID_TakeGift ()
	{
		SimpleJSON.JSONClass respObject = new SimpleJSON.JSONClass ();
		respObject[ "gift_id" ].AsLong = mContent.mGiftID;

		return respObject.ToJsonString ();
	}
}
