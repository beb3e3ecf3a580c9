/*
 * Runs the monthly sign-in panel, made up of a grid of day markers, five milestone award
 * components, a sign-in button and a paid fix-sign-in button. Open decodes the signed-day and
 * taken-award flags from the activity JSON. UpdateAwardComp then works out which milestones may be
 * claimed and hands each component its index together with the TakeCallback and CheckAllowTake
 * callbacks. A claim stores the index in mTmpIndex, which GNID_Take reads to build the request and
 * NCDCallback_Take reads to update the UI. Sign-in and fix-sign-in responses rebuild the grid and
 * the milestones from the returned "signin_data".
 */
using UnityEngine;
using LitJson;
using SimpleJSON;

public class KActivity_SubPanel_Signin : MonoBehaviour {

	public KActivity_MainPanel mMainPanel;
	
	public KConnectPanel mConnectPanel;
	
	public UIGrid mGrid;
	
	public KAward_Take_Comp mAwardComp_2;
	public KAward_Take_Comp mAwardComp_5;
	public KAward_Take_Comp mAwardComp_10;
	public KAward_Take_Comp mAwardComp_20;
	public KAward_Take_Comp mAwardComp_Max;
	
	public UIButton mButton_Signin;
	
	public UIButton mButton_Fixsignin;
	
	public KInventoryChestDetailPanel mChestDetailPanel;
	
	private int mFixNeedGold;
	
	private int mMonthDays ;
	
	/// <summary>
	/// Taken flags per milestone index, decoded from "signin_take_data" and set locally by
	/// ChangeTakedFlag after each successful take.
	/// </summary>
	private bool[] mArrTakedFlag;
	/// <summary>
	/// Computed by UpdateAwardComp from the signed-day count; CheckAllowTake combines it with
	/// mArrTakedFlag.
	/// </summary>
	private bool[] mArrAllowTakeFlag;
	
	/// <summary>
	/// Sign-in counts needed by the first four milestones, filled by index from "award_count".
	/// </summary>
	private int[] mAwardCount = new int[5];
	
	private int mNowDayIndex;
	
	/// <summary>
	/// Custom gift table keys per milestone index, used for the icon, the award text and the award
	/// popup.
	/// </summary>
	private string[] mAward_key = new string[5];
	
	private UISprite[] mSprites; 
	
	
	public void ChangeTakedFlag( int idx,bool flag ){
		this.mArrTakedFlag[idx] = flag;
	}
	
	public bool Open( JsonData jsonData  ){
		bool retVal = false;
		
		gameObject.SetActive( true );
		
		this.mButton_Signin.KSetButtonLabel(KMulLanguage.sGetText("S_ACT_SIGNIN_HINT_1"));
		this.mButton_Fixsignin.KSetButtonLabel(KMulLanguage.sGetText("S_ACT_SIGNIN_HINT_2"));
		
		if( this.mSprites == null ){
			// The day sprites are collected once and cached; each sprite's parent is named by its
			// day index.
			this.mSprites = mGrid.GetComponentsInChildren<UISprite>();
		}
		
		int signinData    = jsonData["signin_data"].toInt();
		int signingTakeData  = jsonData["signin_take_data"].toInt();
		this.mFixNeedGold  = jsonData["fix_signin_gold"].toInt();
		
		LitJson.JsonData awardCountData = jsonData["award_count"];
		for ( int i=0; i<awardCountData.Count; i++ ){
			this.mAwardCount[i] = awardCountData[i].toInt();
		}
		
		awardCountData = jsonData["custom_data_key"];
		for ( int i=0; i<awardCountData.Count; i++ ){
			this.mAward_key[i] = awardCountData[i].toString();
		}
		
		this.mMonthDays = jsonData["month_days"].toInt();
		this.mNowDayIndex = jsonData["now_day_index"].toInt();
		
		this.mArrTakedFlag = KDataUtil.sDecodeIntData ( signingTakeData );
		// Sized to match the taken flags, because UpdateAwardComp writes one entry per milestone
		// index 0..4.
		this.mArrAllowTakeFlag = new bool[ this.mArrTakedFlag.Length ];

		bool[] arrTempSinginFlag = KDataUtil.sDecodeIntData( signinData  );
		
		UpdateAwardComp( arrTempSinginFlag );
		
		this.UpdateSinginDayComp( arrTempSinginFlag );
		
		// The sign-in button is disabled once today's day index is already flagged as signed.
		if( arrTempSinginFlag[ this.mNowDayIndex ] ){
			this.mButton_Signin.KSetIsEnable(false);
		} else {
			this.mButton_Signin.KSetIsEnable(true);
		}
		
		
		
		// A fix cost of zero disables the fix button.
		if( this.mFixNeedGold == 0 ){
			this.mButton_Fixsignin.KSetIsEnable(false);
		}else{
			this.mButton_Fixsignin.KSetIsEnable(true);
		}

		retVal = true;

		return retVal;
	}
	
	private void UpdateSinginDayComp( bool[] arrSiginFlag ){
		for( int i=0,total = this.mSprites.Length;i<total; i++ ){
			GameObject mRootObj =  mSprites[i].transform.parent.gameObject;
			int childIndex = int.Parse( mRootObj.name );
			
			// Markers past the month length are hidden. For example, with "month_days" 30 the
			// marker named "30" is hidden.
			if( childIndex >= this.mMonthDays ){
				//如果超出当前月份为准
				mRootObj.SetActive(false);
			}else{
				mRootObj.SetActive(true);
				
				this.mSprites[i].gameObject.SetActive(true);
				
				// Signed days get one sprite and earlier unsigned days another; today and later
				// unsigned days hide the sprite entirely.
				if( arrSiginFlag[ childIndex ] ){
					this.mSprites[i].spriteName = "53";
				}else if( childIndex < this.mNowDayIndex ){
					this.mSprites[i].spriteName = "55";
				} else {
					mSprites[i].gameObject.SetActive(false);
				}
			}
		}
	}
	
	private void UpdateAwardComp( bool[] arrSiginFlag ){
		
		int signinCount = 0;
		// Counts every signed flag in the decoded array.
		for( int i=0; i<arrSiginFlag.Length ; i++ ){
			if( arrSiginFlag[i] ){
				signinCount++;
			}
		}
		
		
		KAward_Take_Comp[] awardCompArr = new KAward_Take_Comp[]{
			this.mAwardComp_2,
			this.mAwardComp_5,
			this.mAwardComp_10,
			this.mAwardComp_20,
			this.mAwardComp_Max
		};

		//赋值
		for( int i=0; i<5; i++ ){
			// The index is passed to the component as an object and cast back to int in
			// TakeCallback and CheckAllowTake.
			int count = i;
			int  taskNeedCount = 0;
			
			if( i < 4 ){//头4个 数据
				taskNeedCount = this.mAwardCount[i];
			}
			
			bool takeFlag = this.mArrTakedFlag[i];
			//是否允许领取
			bool allowTake = false; 
			string retKey = this.mAward_key[i];
			
			// The fifth milestone needs a sign-in on every day of the month; the others need at
			// least their count. For example, with counts 2,5,10,20 and 7 signed days, only
			// indices 0 and 1 are allowed.
			if( i == 4 ){//全月签到才允许领取
				if( signinCount == this.mMonthDays){
					allowTake = true;
				}
			}else if( signinCount >=  taskNeedCount ){
				allowTake = true;
			}
			
			this.mArrAllowTakeFlag[i] = allowTake;

			// The first four titles show their required count; the fifth uses its own text, and
			// its taskNeedCount stays 0.
			string title = KMulLanguage.sGetText("S_ACT_SIGNIN_HINT_3", new string[]{""+taskNeedCount } );
			if( i == 4 ){	title = KMulLanguage.sGetText("S_ACT_SIGNIN_HINT_4");	}
			LitJson.JsonData jsonXXXData = KGameData.sJsObjData_CustomGiftData[ retKey  ];
			
			int iconID = jsonXXXData["icon_id"].toInt();
			string award = jsonXXXData["award"].toString();
			
			string buttonText = KMulLanguage.sGetText("S_BUTTON_TAKED");
			
			if( !takeFlag ){
				buttonText = KMulLanguage.sGetText("S_BUTTON_TAKE");
			}
			
			awardCompArr[i].Init( title , iconID , count , award , TakeCallback, CheckAllowTake, buttonText );
		}
	}
	
	private int mTmpIndex;
	private void TakeCallback( object obj ){
		
		int idx = (int)obj ;
		
		this.mTmpIndex = idx;
		
		// The request body is produced by GNID_Take when the connection runs, so mTmpIndex must
		// not change before then.
		this.mConnectPanel.Connect(  NetAction.ACTIVITY_SIGNIN_TAKE , this.GNID_Take, this.NCDCallback_Take );
	}
	
	public bool CheckAllowTake( object obj ){
		int idx = (int)obj ;
		bool allowAward  = this.mArrAllowTakeFlag[idx];
		bool takedIt     = this.mArrTakedFlag[idx];
		if( !takedIt && allowAward ){
			return true ;
		}
		return false ;
	}
	
	private string GNID_Take(){
		JSONClass packjs = new JSONClass();
		packjs[ "take_id" ].AsInt = this.mTmpIndex ;
		return packjs.ToJsonString();
	}
	
	private void NCDCallback_Take( JsonData jsonData ){
		KAward_Take_Comp[] awardCompArr = new KAward_Take_Comp[]{
			this.mAwardComp_2,
			this.mAwardComp_5,
			this.mAwardComp_10,
			this.mAwardComp_20,
			this.mAwardComp_Max
		};
		
		// The taken flag is set locally rather than re-decoded from the response, so the button
		// text and CheckAllowTake update at once.
		this.ChangeTakedFlag( this.mTmpIndex, true );
		awardCompArr[ this.mTmpIndex ].SetButtonText( KMulLanguage.sGetText("S_BUTTON_TAKED") );
		
		string retKey = this.mAward_key[ this.mTmpIndex ];

		//显示最后获得的道具
		JsonData jsonXXXData = KGameData.sJsObjData_CustomGiftData[ retKey  ];
		KAwardShowUnit.sShowAwardUnit( jsonXXXData["award"].toString() );

		//设置下 刷新背包数据
		Summer_Cache.inventoryData.mReloadFlag = true;
		
		ValvaVio_Caches.sCharData.InitByJsonData( jsonData );
		
		//关闭小红点
		ValvaVio_Caches.sACT_SigninAllowTake = false;
		
		this.mChestDetailPanel.Close ();
		this.mMainPanel.UpdateAllActivityHintNum ();
	}
	
	public void Close(){
		gameObject.SetActive( false );
	}
	
	void Awake () {
		
		UIEventListener.Get( this.mButton_Signin.gameObject).onClick = this.BtnCallback_Singin;
		UIEventListener.Get( this.mButton_Fixsignin.gameObject).onClick = this.BtnCallback_FixSingin;
		
	}
	
	//签到
	private void BtnCallback_Singin( GameObject go ){

		//增加等级限制
		int mOpenLv = KGameData.sJsObjData_GameStaticValues["SIGN_OPEN_LEVEL"].toInt() - 1;
		// The limit is one below "SIGN_OPEN_LEVEL". For example, with a value of 10, level 8 is
		// blocked, level 9 passes, and the message shows 10.
		if( ValvaVio_Caches.sCharData.mLevel < mOpenLv ){
			KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow( KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE",new string[]{""+(mOpenLv+1)}) );
			return ;
		}


		this.mConnectPanel.Connect( NetAction.ACTIVITY_SIGNIN_SIGN, null, this.NCDCallback_Signin );
	}
	
	private void NCDCallback_Signin( JsonData jsonData ){
		int signinData = jsonData["signin_data"].toInt();
		bool[] arrTempSinginFlag = KDataUtil.sDecodeIntData( signinData  );
		UpdateAwardComp( arrTempSinginFlag );
		UpdateSinginDayComp( arrTempSinginFlag  );
		// Disabled directly, because a successful sign-in covers today.
		this.mButton_Signin.KSetIsEnable( false );
		
		//关闭小红点
		ValvaVio_Caches.sActivityHintJsonData[3].setNumber(0);
		this.mMainPanel.UpdateAllActivityHintNum();
	}
	
	
	//补签
	private void BtnCallback_FixSingin( GameObject go ){

		// Three outcomes: a hint when the fix cost is zero, the gold-shortage dialog when the
		// player is short, or otherwise a confirmation whose accept path sends the fix request.
		if( this.mFixNeedGold == 0 ){
			this.mConnectPanel.mSimpleMessageDialog.SimpleShow( KMulLanguage.sGetText("S_ACT_SIGNIN_HINT_5"));
		}else if( ValvaVio_Caches.sCharData.mGold < this.mFixNeedGold ){
			mConnectPanel.messageDialog.ShowLackGold();
		}else{
			mConnectPanel.messageDialog.Show( KMulLanguage.sGetText("S_ACT_SIGNIN_HINT_6" , new string[]{ KGameDefine.GOLD_NAME , "" + mFixNeedGold  } ) , this.MessageCallback,this.CloseCallback);
		}			
		
	}
	
	private void MessageCallback(){
		this.mConnectPanel.Connect( NetAction.ACTIVITY_SIGNIN_FIX, null, this.NCDCallback_FixSignin );
	}
	
	private void CloseCallback(){
		
	}
	
	private void NCDCallback_FixSignin( JsonData jsonData ){

		// Records the spend with the Umeng analytics purchase call, using the fix cost before it
		// is cleared below.
		Umeng.GA.Buy ( KGameDefine.UM_BUY_SIGN , 1 ,this.mFixNeedGold );

		int signinData = jsonData["signin_data"].toInt();
		bool[] arrTempSinginFlag = KDataUtil.sDecodeIntData( signinData  );
		UpdateAwardComp( arrTempSinginFlag );
		UpdateSinginDayComp( arrTempSinginFlag  );
		ValvaVio_Caches.sCharData.InitByJsonData( jsonData );
		// Zeroing the cost disables the button, and any further click shows the zero-cost hint
		// instead of charging again.
		this.mFixNeedGold = 0;
		this.mButton_Fixsignin.KSetIsEnable( false );
	}
	
}
