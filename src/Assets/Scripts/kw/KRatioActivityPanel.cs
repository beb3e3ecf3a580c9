/*
 * Builds a popup that lists the ratio activities now available, one cloned hint row per activity,
 * each with a description and a countdown that is refreshed every frame. OpenPanel sizes the
 * background from the open-activity count, destroys the rows from the previous opening, clones the
 * template row for each activity and stores the activity list. Update then refreshes the
 * countdowns by index, so mHintObjs and mList_RatioActivity must stay aligned. Each Enter button
 * carries its activity type in its GameObject name, and BtnCallback_Enter parses that back to
 * check the character level and open the matching main-scene panel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
public class KRatioActivityPanel : MonoBehaviour,KSubPanelBase
{
	public GameObject mHintBase;
	public UIButton mButton_Close;
	public UISprite mSPR_BG;
	public GameObject mHintParent;
	public List<GameObject> mHintObjs = new List<GameObject>();
	
	/// <summary>
	/// Stored before the early return in OpenPanel, and invoked by BtnCallback_Close before the
	/// panel deactivates.
	/// </summary>
	private CommCallback mCloseCallback;
	public List<KRatioActivityData> mList_RatioActivity = new List<KRatioActivityData>();
	
	public void OpenPanel(CommCallback closeCallback)
	{
		mCloseCallback = closeCallback;
		int activityNum = ValvaVio_Caches.sRatioActivityManager.GetActivityOpenNum();
		
		// With zero open activities the panel is neither activated nor rebuilt.
		if(activityNum <= 0)
			return;
		
		this.gameObject.SetActive(true);
				
		int hintHeight = 78;
		int hintDistance = 30;
		int mBgWidth = 660;
		// For example, 3 activities give (78 + 30) * 3 = 324 units of background height.
		int mBgHeight = (hintHeight + hintDistance) * activityNum;
		
		
		this.mSPR_BG.transform.localScale = new Vector3(mBgWidth, mBgHeight,0);
		this.mSPR_BG.transform.localPosition = new Vector3(0,0,0);
		
		// Places the close button at the top-right corner, half the width and half the height away
		// from the centred background.
		this.mButton_Close.transform.localPosition = new Vector3(mBgWidth*0.5f, mBgHeight*0.5f, 0);
				
		
		// The template is activated so that its clones start active; it is hidden again after the
		// loop.
		this.mHintBase.gameObject.SetActive(true);
		UILabel labelAtoCheck = this.mHintBase.transform.FindChild("Button_Enter").GetComponentInChildren<UILabel>();
		string s2 = KMulLanguage.sGetText("S_GOTO");
		labelAtoCheck.text = s2;

		// Old rows are detached before Destroy because Destroy only takes effect at the end of the
		// frame, and new rows are added under the same parent in this frame.
		for(int i=0; i<mHintObjs.Count; i++) {
			mHintObjs[i].transform.parent = null;
			UnityEngine.Object.Destroy(mHintObjs[i]);
		}
		mHintObjs.Clear();

		List<KRatioActivityData> list = ValvaVio_Caches.sRatioActivityManager.GetAvailableActivityData();
		mList_RatioActivity = list;
		// For example, 3 activities give y = -(78 * 3 * 0.5 - 30) = -87.
		mHintParent.transform.localPosition = new Vector3(0, -(hintHeight * activityNum * 0.5f - hintDistance), 0);
		// Indexed by the activity type's integer value, so this order must match
		// RatioActivtyType's numbering.
		string[] activityNameArr = new string[]{KMulLanguage.sGetText("S_RATIO_ACT_GET_MONEY"),
												KMulLanguage.sGetText("S_RATIO_ACT_EQUIP_UP"),
												KMulLanguage.sGetText("S_RATIO_ACT_TRANSLATE"),
												KMulLanguage.sGetText("S_RATIO_ACT_NORMAL_STAGE_EXP"),
												KMulLanguage.sGetText("S_RATIO_ACT_NORMAL_STAGE_MONEY"),
												KMulLanguage.sGetText("S_RATIO_ACT_COMBINE")};
		//init hints
		for(int i=0; i<list.Count; i++)
		{						
			KRatioActivityData ratioActivityData = list[i];
			
			GameObject hintGO = GameObject.Instantiate(mHintBase) as GameObject;
			hintGO.transform.parent = this.mHintParent.transform;
			hintGO.transform.localScale = UnityEngine.Vector3.one;
			// Rows step 88 units (78 + 10), not the 108 used per activity in the background
			// height, so row 2 sits at y 176.
			float hintY =  0 + i * (hintHeight + 10);
			hintGO.transform.localPosition = new Vector3(0,hintY,0);

			UILabel labelInfo = hintGO.transform.FindChild("Label").GetComponent<UILabel>();
			UIButton switchBtn = hintGO.transform.FindChild("Button_Enter").GetComponent<UIButton>();
			//Data
			switchBtn.gameObject.name = string.Empty + (int)ratioActivityData.mType;
			
			//Callback
			UIEventListener.Get(switchBtn.gameObject).onClick = BtnCallback_Enter;
			StringBuilder sb = new StringBuilder();
		
			sb.Append("[ffff00]");
			sb.Append(activityNameArr[(int)ratioActivityData.mType]);
			// A ratio above 1 is shown as the raw multiplier; otherwise the reduction is shown as
			// a percent, so a ratio of 0.5 shows 50.
			if(ratioActivityData.mRatio > 1)
			{
				sb.Append(KMulLanguage.sGetText("M_RATIO_ACT_UP", new string[]{ratioActivityData.mRatio + string.Empty}));
			}
			else
			{
				sb.Append(KMulLanguage.sGetText("M_RATIO_ACT_DOWN", new string[]{((1 - ratioActivityData.mRatio) * 100).ToString()}));
			}
			
			labelInfo.text = sb.ToString();

			mHintObjs.Add(hintGO);
			
		}
		
		mHintBase.gameObject.SetActive(false);
		
		UpdateRemainTS();
		base.GetComponent<UIPanel>().Refresh();
	}
	
	void Update() {
		UpdateRemainTS();
	}
	
	
	/// <summary>
	/// Uses the same index i for the data list and the row list, which relies on OpenPanel having
	/// created one row per listed activity.
	/// </summary>
	private void UpdateRemainTS() {
		if(mList_RatioActivity.Count > 0) {
			List<KRatioActivityData> list = mList_RatioActivity;
			for(int i=0; i<list.Count; i++)
			{
				KRatioActivityData ratioActivityData = list[i];
				GameObject hintGO = mHintObjs[i];
				UILabel labelPrice = hintGO.transform.FindChild("Label_RemainTime").GetComponent<UILabel>();
				// Remaining seconds are the end timestamp minus now; the value is zero or negative
				// once the activity has ended, and then the over text replaces the countdown.
				int remainTS = ratioActivityData.mEndTS - XSGameUtil.sGetNowTimestamp();
				string timeRemainStr = KUtil.sParseTimeSeconds(remainTS, KUtil.PaseTSFormat.DateText);
				if(remainTS > 0) {
					labelPrice.text = KMulLanguage.sGetText("S_K_REST_TIME", new string[]{timeRemainStr + string.Empty});
				} else {
					labelPrice.text = KMulLanguage.sGetText("S_RATIO_ACT_OVER");
				}

			}
			
		}
	}
	
	/// <summary>
	/// Wires the close button once for the component's lifetime.
	/// </summary>
	void Awake()
	{
		UIEventListener.Get(this.mButton_Close.gameObject).onClick = BtnCallback_Close;
	}
	
	private void BtnCallback_Enter(GameObject go) {
		// Reverses the name encoding set in OpenPanel.
		RatioActivtyType activityType = (RatioActivtyType)int.Parse(go.name);
		
		KConnectPanel connectPanel = KCoreManager.inst.mConnectPanel;
		KMainSceneManager mainSceneManager = KCoreManager.inst.mMainSceneManager;
		
		string str = "00";
		int num = 1000;
		
		switch(activityType) {
		case RatioActivtyType.EquipUpMoneyRatio:
		{
			str = "STRENGTHEN_LEVEL";
			// The configured level minus one is compared with mLevel, and GetUnOpenModuleStr adds
			// the one back for display: a config value of 10 gives num 9, and the message shows
			// 10.
			num = KGameData.sJsObjData_GameStaticValues[str].toInt()-1;
			if (ValvaVio_Caches.sCharData.mLevel < num)
			{
				connectPanel.mSimpleMessageDialog.SimpleShow(this.GetUnOpenModuleStr(num));
				return;
			}
			// The close callback runs before the target sub panel opens.
			BtnCallback_Close(null);
			mainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.FORGE, 0);
				
		}break;
		case RatioActivtyType.CombineRatio:
		{
			str = "SYNTHESIS_LEVEL";
			num = KGameData.sJsObjData_GameStaticValues[str].toInt()-1;
			if (ValvaVio_Caches.sCharData.mLevel < num)
			{
				connectPanel.mSimpleMessageDialog.SimpleShow(this.GetUnOpenModuleStr(num));
				return;
			}
			BtnCallback_Close(null);
			mainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.FORGE, 1);
				
			break;
		}
		case RatioActivtyType.MineAreaGetMoneyRatio:
		{
			str = "MINE_LV_LIMIT";
			num = KGameData.sJsObjData_GameStaticValues[str].toInt()-1;
			if (ValvaVio_Caches.sCharData.mLevel < num)
			{
				connectPanel.mSimpleMessageDialog.SimpleShow(this.GetUnOpenModuleStr(num));
				return;
			}
			BtnCallback_Close(null);
			mainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.MINEAREA);
				
		}break;
		// Both stage ratio types go straight to battle with no level check.
		case RatioActivtyType.Normal_Stage_GetExp_Ratio:
		case RatioActivtyType.Normal_Stage_GetMoney_Ratio:
		{
			BtnCallback_Close(null);
			mainSceneManager.BtnCallback_ToBattle(null);
		} break;
		case RatioActivtyType.TranslateMoneyRatio:
		{
			str = "CHANGE_LV_LIMIT";
			num = KGameData.sJsObjData_GameStaticValues[str].toInt()-1;
			if (ValvaVio_Caches.sCharData.mLevel < num)
			{
				connectPanel.mSimpleMessageDialog.SimpleShow(this.GetUnOpenModuleStr(num));
				return;
			}
			BtnCallback_Close(null);
			mainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.TRANLSATE);
			
			break;
		}
		default:
			break;
			
		}	
	}
		
		
	private string GetUnOpenModuleStr(int needLevel)
	{
		// needLevel + 1 is added before string.Empty is appended, because evaluation runs left to
		// right, so 9 becomes "10".
		string levelTip = KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", new string[]{needLevel + 1 + string.Empty});
		return levelTip;
	}

	/// <summary>
	/// Takes the same path as the close button, so the stored close callback also runs.
	/// </summary>
	public void ClosePanel()
	{
		BtnCallback_Close(null);
	}
	
	private void BtnCallback_Close(GameObject go)
	{
		if(mCloseCallback != null)
			mCloseCallback();
		
		this.gameObject.SetActive(false);
	}
}
