/*
 * Popup that shows a chest's name, icon and contents, with one action button. Each Open overload
 * leads to the six-argument one: a missing chest name is built from awardData, and a missing spID
 * defaults to 0. spID selects a mode. 1000 closes one newbie tutorial step on open and opens the
 * next step on the action button. SP_ID_ONLY_SHOW makes the popup a confirm-only view whose button
 * closes it. Otherwise the button runs the stored callback, and the caller decides when to close.
 */
using UnityEngine;

public class KInventoryChestDetailPanel : MonoBehaviour
{
	public UIButton mButton_TakeGift;
	public UILabel mLabel_Name;
	public KIconTextureSprite mIconSpr; 
	public UIButton mButton_Close; 
	public ChestContainScript mChestContainScript;
	
	CommCallback mCallback;
	
	public UIDraggablePanel mDragPanel;

	int spID;

	[HideInInspector]
	public string buttonText = "领 取";

	public const int SP_ID_ONLY_SHOW = 100;

	public void Open ( string awardData , int icon_id , CommCallback buttonCallback , bool buttonEnable )
	{
		Open ( awardData , icon_id , buttonCallback , buttonEnable , 0 );
	}

	public void Open ( string awardData, int icon_id, CommCallback buttonCallback , bool buttonEnable , int spID)
	{
		string chestName = CharInventoryData.sGetCustomChestName ( awardData );
		Open ( chestName , awardData , icon_id , buttonCallback , buttonEnable , spID );
	}

	public void Open ( string chestName , string awardData , int icon_id , CommCallback buttonCallback , bool buttonEnable )
	{
		Open ( chestName , awardData , icon_id , buttonCallback , buttonEnable , 0 );
	}

	public void Open ( string chestName , string awardData, int icon_id, CommCallback buttonCallback , bool buttonEnable , int spID)
	{
		// Kept for BtnCallback_TakeGift, which checks it after running the callback.
		this.spID = spID;
		if ( spID == 1000 )
		{
			KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep ( KNewbieTeachManager.KNewbieTeach.New_ClickTakeGift );
		}
		gameObject.SetActive ( true );

		// The scale tween on anchor/Objs restarts on each open. Only the tween is null-checked, so
		// both child objects must exist.
		TweenScale ts = transform.FindChild ( "anchor" ).FindChild ( "Objs" ).GetComponent<TweenScale> ();
		
		if ( ts != null )
		{
			ts.Reset ();
			ts.Play ( true );
		}
                		
		mCallback = buttonCallback;
		mLabel_Name.text = chestName;
				
		// The action button shows only when a callback exists and buttonEnable is true. Its
		// localized label is then replaced by buttonText.
		mButton_TakeGift.gameObject.SetActive ( false );

		if ( ( mCallback != null ) && buttonEnable )
		{
			mButton_TakeGift.gameObject.SetActive ( true );
			mButton_TakeGift.KSetButtonLabel ( KMulLanguage.sGetText ( "S_BUTTON_TAKE" ) );

			mButton_TakeGift.KSetButtonLabel ( buttonText );
		}

		mButton_Close.gameObject.SetActive ( true );

		// Confirm-only mode shows the button even with no callback and hides Close, so this button
		// is the only way to close the popup.
		if ( spID == SP_ID_ONLY_SHOW )
		{
			mButton_TakeGift.gameObject.SetActive ( true );
			mButton_TakeGift.KSetButtonLabel ( "确 定" );
			mButton_Close.gameObject.SetActive ( false );
		}

		mChestContainScript.SetCustomContains ( awardData );
		mIconSpr.Init ( KGameDefine.InventoryType.CHEST , icon_id );

		mDragPanel.ResetPosition();

		// The tutorial step opens after the button is turned on, and the step is given that
		// button.
		if ( spID == 1000 )
		{
			string[] Str = null;

			KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickInnerTakeGift, Str, mButton_TakeGift.gameObject);
		}

	}
	
	void Awake ()
	{
		UIEventListener.Get ( mButton_TakeGift.gameObject ).onClick = BtnCallback_TakeGift;
		UIEventListener.Get ( mButton_Close.gameObject ).onClick = BtnCallback_Close;
	}
	
	void BtnCallback_TakeGift ( GameObject go )
	{
		if ( mCallback != null )
		{
			mCallback ();
		}

		// Only confirm-only mode closes here. In other modes the callback's owner closes it, for
		// example KGiftContentComp's reply handler.
		if ( spID == SP_ID_ONLY_SHOW )
		{
			Close ();
		}
	}
	
	void BtnCallback_Close ( GameObject go )
	{
		Close ();
	}
	
	public void Close ()
	{
		// The button label is reset on close, so a custom label from the last open does not carry
		// over.
		mButton_TakeGift.KSetButtonLabel ( "领 取" );
		gameObject.SetActive ( false );
	}
	
}
