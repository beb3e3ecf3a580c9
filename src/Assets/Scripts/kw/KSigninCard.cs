/*
 * Drives one face-down sign-in card whose award slot index comes from its GameObject name. Init
 * reads the cached award for that slot and shows either the revealed front (already taken, or no
 * flips left today) or the face-down waiting state. A click disables every card on the panel, and
 * the button tweens then call Flip, which asks the server to flip this slot. The reply refreshes
 * the cache, the panel's flip count and its hint, then either re-enables the cards or reveals all
 * untaken ones once no flips remain.
 */
using UnityEngine;
using SimpleJSON;
public class KSigninCard : MonoBehaviour {
	
	public KIconTextureSprite mIconTextureSprite;
	public UISprite mSpriteCard;
	public KSigninPanel mSigninPanel;
	public GameObject mCardEffectObjs;
	public GameObject mFrontCardObj;
	public GameObject mTakedSprObj;
	public UILabel mLabel_Name;
	
	private int mIDX;
	private UIButtonTween[] mUIButtonTween;
	private TweenRotation[] mTweenRotations;
	
	private bool mCanFlip;
	public bool mIsFliped;
	
	private void Awake() {					
		UIEventListener.Get(this.gameObject).onClick = Click;	
		mUIButtonTween = this.GetComponents<UIButtonTween>();
		// The name must parse as an integer, because it is both the index into awardData and the
		// card_idx sent to the server.
		mIDX = int.Parse(this.gameObject.name);
		mTweenRotations = this.GetComponentsInChildren<TweenRotation>();
	}
	
	public void Init() {
	
		// Points the tweens that have a finish callback back to Flip, since ShowCard may have
		// switched them to Flip_Show.
		foreach(UIButtonTween itr in mUIButtonTween) {
			if(!string.IsNullOrEmpty(itr.callWhenFinished)) {
				itr.callWhenFinished = "Flip";
			}
		}
		
		int id = ValvaVio_Caches.sSigninCache.awardData[mIDX].mID;
		KGameDefine.InventoryType type = ValvaVio_Caches.sSigninCache.awardData[mIDX].mType;
		bool flag = ValvaVio_Caches.sSigninCache.awardData[mIDX].mTakeFlag;
		
		bool isNoMoreFlip = (ValvaVio_Caches.sSigninCache.GetTodayRemainFlipNum() == 0);
		
		if(flag || isNoMoreFlip) { // 显示奖励状态
			SetEnableFlip(false);
			mCardEffectObjs.SetActive(false); // 关闭卡片特效
			mFrontCardObj.SetActive(true);
			mLabel_Name.gameObject.SetActive(true);
			mLabel_Name.text = CharInventoryData.sGetInventoryItemName(type, id); 
			mIconTextureSprite.Init(type, id);
			mIconTextureSprite.gameObject.SetActive(true);
			
			// The taken mark appears only for a collected award; a card revealed only because the
			// flips ran out stays unmarked.
			if(flag)
				mTakedSprObj.SetActive(true);
			else
				mTakedSprObj.SetActive(false);
			
			mIsFliped = true;
			mCanFlip = false;
			
		} else { // 显示等待状态
			mCanFlip = true;
			mIsFliped = false;
			ResetCardEffect();
			SetEnableFlip(true);
			mLabel_Name.gameObject.SetActive(false);
			mLabel_Name.text = string.Empty; 
			mCardEffectObjs.SetActive(true);
			mFrontCardObj.SetActive(false);
			mIconTextureSprite.Init(KGameDefine.InventoryType.NONE, id);
			mIconTextureSprite.gameObject.SetActive(false);
			mTakedSprObj.SetActive(false);
				
		}
	}
	
	public void Click(GameObject obj) {
		if (mIsFliped) {
			return;
		}
		
		// mCanFlip is cleared on the first accepted click, so later clicks on this card do
		// nothing.
		if(mCanFlip) {
			mCanFlip = false;
			mSigninPanel.UnEnableAllSigninCard();
		}
	}
	
	public void Flip()
	{
		this.mSigninPanel.mConnectPanel.Connect(NetAction.SIGNIN_FLIP_CARD, GNID_SIGNIN_FLIP_CARD, NCDCallback_SIGNIN_FLIP_CARD, NCDCallback_SIGNIN_FLIP_CARD_Failed);	
		
		Debug.Log("un enable all singin card");
		
	}
	
	public void Flip_Show() {
		Init();
		// mIsFlipOver is set when the flips run out; the first card to finish its reveal clears
		// it, hides the collider and shows the close button.
		if(this.mSigninPanel.mIsFlipOver)
		{
			this.mSigninPanel.mIsFlipOver = false;
			this.mSigninPanel.mColliderObj.gameObject.SetActive(false);	
			this.mSigninPanel.mCtrlPanel.ShowCloseButton();
		}
	}
	
	
	private string GNID_SIGNIN_FLIP_CARD() {
		JSONClass json = new JSONClass();
		json["card_idx"].AsInt = mIDX;
		return json.ToJsonString(); 
	}
	
	private void NCDCallback_SIGNIN_FLIP_CARD(LitJson.JsonData jsonData) {
		Debug.Log("Flip Card Success!!! ");
		ValvaVio_Caches.sSigninCache.InitAwardData(jsonData);
		int notHaveGrid = (int) jsonData["_not_have_grid"].toInt();
		if(notHaveGrid > 0)
			this.mSigninPanel.mLabel_Bottom.text = KMulLanguage.sGetText("S_FLIP_CARD_HINT_3");
		else
			this.mSigninPanel.mLabel_Bottom.text = string.Empty;
		
		mSigninPanel.UpdateFlipCardNum();
		
		Init();
		
		if(ValvaVio_Caches.sSigninCache.GetTodayRemainFlipNum() == 0) { // 没有翻牌次数 直接显示所有未领取的卡片	
			this.mSigninPanel.ShowAllUnTakedCard();		
			this.mSigninPanel.mIsFlipOver = true;
			this.mSigninPanel.mColliderObj.gameObject.SetActive(false);
		} else {
			mSigninPanel.EnableAllSigninCard();
		}
		
		this.mIsFliped = true;
	}
	
	public void ShowCard() {
		if(this.mIsFliped)
			return;
		foreach(UIButtonTween itr in mUIButtonTween) {
			if(!string.IsNullOrEmpty(itr.callWhenFinished)) {
				itr.callWhenFinished = "Flip_Show";
			}
			itr.Play(true);
		}
	}
	
	
	/// <summary>
	/// On failure the rotation tweens are rewound and all cards become clickable again.
	/// </summary>
	private void NCDCallback_SIGNIN_FLIP_CARD_Failed() {
		ResetCardEffect();
		mSigninPanel.EnableAllSigninCard();
	}
	
	private void ResetCardEffect() {
		for(int i=0; i<this.mTweenRotations.Length; i++) {
			mTweenRotations[i].Reset();
		}
	}
	
	public void SetEnableFlip(bool flag) {
		for(int i=0; i<mUIButtonTween.Length; i++) {
			if(flag) {
				// A taken award turns a request to enable into false for every tween of this card.
				bool isTaked =  ValvaVio_Caches.sSigninCache.awardData[mIDX].mTakeFlag;
				if(isTaked)
					flag = false;
			}
			
			mUIButtonTween[i].enabled = flag;
		}
	}
	
}
