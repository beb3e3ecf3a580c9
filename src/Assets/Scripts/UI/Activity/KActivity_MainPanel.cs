/*
 * Hosts the activity window: it requests activity data from the server, opens the matching sub
 * panel and rebuilds the row of tab buttons from the server's list of open activities. OpenPanel
 * sends the request, choosing the highest-scoring activity when subPanel is negative. The reply
 * goes to NCDCallback_GetActivity_Data, which calls InitPanel and, on success, recreates one
 * KActivity_Button_Base_Comp per open module. Tab clicks come back through InitPanel via the
 * buttons, which use this panel's connection and SetAllActivityButtonCompToUnselect.
 * GetModulePriority adds scores from cached hint data to fixed defaults, and its result both picks
 * the default activity and orders the tabs.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections.Generic;
using LitJson;
public class KActivity_MainPanel : MonoBehaviour, KSubPanelBase
{
	/// <summary>
	/// Values double as indices into sActivityDefaultPriority, sActivityHintJsonData and the array
	/// from GetModulePriority, and are sent to the server as activity ids.
	/// </summary>
	public enum ActivityType
	{
		SLEEP_RECOVER_AP = 0, //资源捞取
		LEVEL_UP = 1,
		INVITE_FRIEND = 2,
		SIGNIN = 3,
		LaoHuJi = 4,
		Gold_Consume = 5,
		GrowPlan = 6,
		Gold_Charge = 7,
		ChargeRank = 8,
		LimitBuyGift = 9,
		DayDayCharge = 10,
	}


	#region U3D 补充
	public UIPanel mMainPanel;
	public KActivity_SubPanel_LevelUp mLevelUpPanel;
	public KActivity_SubPanel_InviteFriend mInviteFriendPanel;
	public KActivity_SubPanel_RecoverAP mRecoverAPPanel;
	public KActivity_SubPanel_Signin mSigninPanel;
	public KActivity_SubPanel_LaoHuJi mLaoHuJiPanel;
	public KActivity_SubPanel_GoldConsume mGoldConsumePanel;
	public KActivity_SubPanel_GrowPlan mGrowPlan;
	public KActivity_SubPanel_GoldCharge mGoldChargePanel;
	public KActivity_SubPanel_GoldRank mChargeRank;
	public KActivity_SubPanel_LimitBuyGift mLimitBuyGift;
	public KActivity_SubPanel_DayDayCharge mDayDayCharge;


	public KMainSceneManager mMainSceneManager;
	public UIButton mButton_Close;
	public KConnectPanel mConnectPanel; 
	public KActivity_Button_Base_Comp mActivityTitleBase;
	public UIDraggablePanel mDragPanel;
	public UIGrid mGrid;
	#endregion

	#region 逻辑变量
	/// <summary>
	/// Buttons created by the last successful reply, in open_module_id order; used for hint refresh
	/// and deselection.
	/// </summary>
	private List<KActivity_Button_Base_Comp> mActivityButtonComps = new List<KActivity_Button_Base_Comp>();
	private CommCallback mCloseCallback;
    private int[] mOpenModuleID;
	private int mSubPanel;
	#endregion


	/// <summary>
	/// 各活动的默认优先级，按 ActivityType 的顺序排列。
	/// </summary>
	public static int[] sActivityDefaultPriority = new int[] {
		40,
		30,
		10,
		0,
		0,
		5,
        50,
		3,
		2,
		6,
		7
	};



	#region 打开关闭
	public void OpenPanel(CommCallback closeCallback)
	{
		// Without a sub panel index the request asks for activity 0 (SLEEP_RECOVER_AP).
		OpenPanel(closeCallback, 0);
	}

	public void OpenPanel(CommCallback closeCallback, int subPanel)
	{		
		JSONClass data = new JSONClass();
		
		// A negative index picks the entry with the highest score, and the strict comparison keeps
		// the lowest index on ties. For example, with no bonuses GrowPlan (50) wins, but if
		// recovering AP is allowed SLEEP_RECOVER_AP scores 40 + 300 = 340 and wins.
		if(subPanel < 0)
		{
			//找到活动中 优先级最大的来打开。
			int maxPriValue = -1;
			int[] activityPriority = this.GetModulePriority();
			for(int i = 0,imax = activityPriority.Length; i < imax; i ++)
			{
				if(activityPriority[i] > maxPriValue)
				{
					maxPriValue = activityPriority[i];
					subPanel = i;
				}
			}
		}
		this.mSubPanel = subPanel;
		data["id"].AsInt = subPanel;
		string sData = data.ToJsonString();
		mConnectPanel.ConnectWithStr(NetAction.GET_ACTIVITY_DATA,
                   sData,
                   this.NCDCallback_GetActivity_Data);
		// The close callback is stored only after the request starts; BtnCallback_Close runs it.
		this.mCloseCallback = closeCallback;
	}

	public void ClosePanel()
	{
		this.BtnCallback_Close(null);
	}
	#endregion

	#region U3D 内部
	void Awake()
	{
		UIEventListener.Get(this.mButton_Close.gameObject).onClick = this.BtnCallback_Close;
	}

	#endregion

	#region 逻辑
	/// <summary>
	/// Refreshes each tab's red dot from the cached hint data, then asks the main scene manager to
	/// update its module hint.
	/// </summary>
	public void UpdateAllActivityHintNum()
	{
		if(this.mActivityButtonComps != null)
		{
			for(int i = 0, imax = this.mActivityButtonComps.Count; i < imax; i ++)
			{
				this.mActivityButtonComps[i].UpdateHintNum();
			}
		}
		mMainSceneManager.UpdateModuleNumberHint();
	}
	#region 根据JSON 返回进行初始化
	/// <summary>
	/// open_module_id：开放的模块 id 序列
 	/// default_id：默认打开的模块
	/// </summary>
	private void NCDCallback_GetActivity_Data(JsonData jsonData)
	{
		int id = jsonData["default_id"].toInt();
		this.gameObject.SetActive(true);
		this.transform.FindChild("Anchor").FindChild("Main").FindChild("Title").GetComponentInChildren<UILabel>().text
			= KMulLanguage.sGetText("S_ACTIVITY_MAIN_TITLE");
		
		//填充主界面
		bool isOK = this.InitPanel((ActivityType)id, jsonData);
		// The tab list is rebuilt only when the default sub panel opened. On failure InitPanel has
		// already hidden this window, and the old tabs and mOpenModuleID stay as they were.
		if(isOK)
		{
			this.mActivityButtonComps.Clear();

			JsonData openModule = jsonData["open_module_id"];
			int num = openModule.Count;
			this.mOpenModuleID = new int[num]; 
			for(int i = 0; i < num; i ++)
			{
				this.mOpenModuleID[i] = openModule[i].toInt();
			}

			//移除原先按钮
			this.mDragPanel.ResetPosition();
			// Old buttons are detached before Destroy because Unity destroys objects at the end of
			// the frame, and the grid would otherwise still count them when it repositions.
			var comps = this.mGrid.GetComponentsInChildren<KActivity_Button_Base_Comp>();
			for(int i = 0, imax = comps.Length; i < imax; i ++)
			{
				comps[i].transform.parent = null;
				Destroy(comps[i].gameObject);
			}
			//先显示模板按钮
            this.mActivityTitleBase.gameObject.SetActive(true);
			//重新创建 可以 使用的按钮， 创建的按钮 是 根据服务端来创建的。
            num = this.mOpenModuleID.Length;
			// Priority is indexed by module id, so every id in open_module_id must lie within
			// ActivityType's range.
			int[] priority = this.GetModulePriority();
			for(int i = 0; i < num; i ++)
			{
				// The template is active at this point so each clone starts active; it is hidden
				// again after the loop.
				GameObject titleComp = Instantiate(this.mActivityTitleBase.gameObject) as GameObject;
				titleComp.transform.parent = this.mGrid.transform;
				titleComp.transform.localPosition = new Vector3(0,0,0);
				titleComp.transform.localScale = new Vector3(1,1,1);
				KActivity_Button_Base_Comp comp = titleComp.GetComponent<KActivity_Button_Base_Comp>();
                comp.Init(this.mOpenModuleID[i]);
				// Names encode 1000 minus the score so the sorted grid lists higher-scoring tabs
				// first; for example, score 340 gives "660" and score 50 gives "950".
				int name = 1000 - priority[(this.mOpenModuleID[i])];
				titleComp.name = "" + name;
				this.mActivityButtonComps.Add(comp);

				//显示对应活动ID的 选中状态。
				if(id == (int)mOpenModuleID[i])
				{
					comp.SetSelect(true);
				}
				else
				{
					comp.SetSelect(false);
				}
			}

			// With sorted set, Reposition orders the new buttons by the names set above.
			this.mGrid.sorted = true;
			this.mActivityTitleBase.gameObject.SetActive(false);
			this.mGrid.Reposition();
		}

		this.mMainPanel.Refresh();
	}
	#endregion

	public int[] GetModulePriority()
	{
		// The array length follows the enum's value count, which must not exceed the 11 entries of
		// sActivityDefaultPriority.
		int enumLength = Enum.GetValues(typeof(ActivityType)).Length;
		int[] sortActivityPriority = new int[enumLength];
		for(int i = 0; i < enumLength; i ++)
		{
			sortActivityPriority[i] = sActivityDefaultPriority[i];
		}

		// A non-zero cached hint value adds 200 and a takeable reward adds 300. Gold_Consume and
		// Gold_Charge can get both, for example 5 + 200 + 300 = 505 for Gold_Consume. SIGNIN has
		// no case and keeps its default.
		const int ALLOW_TAKE_SCORE = 300 ;
		const int HAS_HINT_SCORE = 200 ;
		for(int i = 0; i < enumLength; i ++)
		{
			ActivityType eType = (ActivityType)i;
			int tmpScore = 0;
			switch(eType)
			{
				case ActivityType.Gold_Consume:
					if(ValvaVio_Caches.sActivityHintJsonData[i].toInt() != 0)
					{
						tmpScore += HAS_HINT_SCORE;
					}
					if(ValvaVio_Caches.sACT_GoldConsumeAllowTake)
					{
						tmpScore += ALLOW_TAKE_SCORE;
					}
					break;
				case ActivityType.Gold_Charge:
					if(ValvaVio_Caches.sActivityHintJsonData[i].toInt() != 0)
					{
						tmpScore += HAS_HINT_SCORE;
					}
					if(ValvaVio_Caches.sACT_GoldChargeAllowTake)
					{
						tmpScore += ALLOW_TAKE_SCORE;
					}
					break;
				case ActivityType.ChargeRank:
					if(ValvaVio_Caches.sActivityHintJsonData[i].toInt() != 0)
					{
						tmpScore += HAS_HINT_SCORE;
					}
					break;
				case ActivityType.LaoHuJi:
					if(ValvaVio_Caches.sActivityHintJsonData[i].toInt() != 0)
					{
						tmpScore += HAS_HINT_SCORE;
					}
					break;
				case ActivityType.LimitBuyGift:
					if(ValvaVio_Caches.sActivityHintJsonData[i].toInt() != 0)
					{
						tmpScore += HAS_HINT_SCORE;
					}
					break;
				case ActivityType.DayDayCharge:
					if(ValvaVio_Caches.sActivityHintJsonData[i].toInt() != 0)
					{
						tmpScore += HAS_HINT_SCORE;
					}
					break;
                // These cases treat a positive hint value as a claimable reward and add the larger
                // bonus.
                case ActivityType.INVITE_FRIEND:
                    if (ValvaVio_Caches.sActivityHintJsonData[(int)ActivityType.INVITE_FRIEND].toInt() > 0)
					{
						tmpScore += ALLOW_TAKE_SCORE;
					}
					break;
				case ActivityType.LEVEL_UP:
                    if (ValvaVio_Caches.sActivityHintJsonData[(int)ActivityType.LEVEL_UP].toInt() > 0)
					{
						tmpScore += ALLOW_TAKE_SCORE;
					}
					break;
				case ActivityType.SLEEP_RECOVER_AP:
                    if (ValvaVio_Caches.sEventCache.CheckRecoverAPAllow())
					{
						tmpScore += ALLOW_TAKE_SCORE;
					}
                    break;
                case ActivityType.GrowPlan:
                    if(ValvaVio_Caches.sActivityHintJsonData[(int)ActivityType.GrowPlan].toInt() > 0)
                    {
                        tmpScore += ALLOW_TAKE_SCORE;
                    }
                    break;
			}
			sortActivityPriority[i] = sortActivityPriority[i] + tmpScore;
		}

		return sortActivityPriority;
	}

	public bool InitPanel(ActivityType id, JsonData jsonData)
	{
		// All sub panels close first so only the requested one stays visible.
		this.CloseOtherPanel();
		bool isOK = false;
        switch (id)
        {
            case ActivityType.SLEEP_RECOVER_AP:
                isOK = this.mRecoverAPPanel.Open();
                break;
            case ActivityType.LEVEL_UP:
                isOK = this.mLevelUpPanel.Open(jsonData);
                break;
            case ActivityType.INVITE_FRIEND:
                isOK = this.mInviteFriendPanel.Open(jsonData);
                break;
            case ActivityType.SIGNIN:
                isOK = this.mSigninPanel.Open(jsonData);
                break;
            case ActivityType.LaoHuJi:
                isOK = this.mLaoHuJiPanel.Open(jsonData);
                break;
            case ActivityType.LimitBuyGift:
                isOK = this.mLimitBuyGift.Open(jsonData);
                break;
            case ActivityType.DayDayCharge:
                isOK = this.mDayDayCharge.Open(jsonData);
                break;
            case ActivityType.Gold_Consume:
                isOK = this.mGoldConsumePanel.Open(jsonData);
                break;
            case ActivityType.Gold_Charge:
                isOK = this.mGoldChargePanel.Open(jsonData);
                break;
            case ActivityType.GrowPlan:
                isOK = this.mGrowPlan.Open(jsonData);
                break;
            case ActivityType.ChargeRank:
                isOK = this.mChargeRank.Open(jsonData);
                break;
        }

		
		// An id with no case, or a sub panel whose Open returns false, hides the whole window and
		// shows a generic error, and the caller gets false.
		if(!isOK)
		{
			this.gameObject.SetActive(false);
			this.mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_UNKNOW_ERROR"));
			return false;
		}
		return true;
	}

	public void CloseOtherPanel()
	{
	    this.mLevelUpPanel.Close();
		this.mInviteFriendPanel.Close();
		this.mRecoverAPPanel.Close();
		this.mSigninPanel.Close();
		this.mLaoHuJiPanel.Close();
		this.mLimitBuyGift.Close();
		this.mDayDayCharge.Close();
		this.mGoldConsumePanel.Close();
        this.mGrowPlan.Close();
		this.mGoldChargePanel.Close();
		this.mChargeRank.Close();
	}
	#endregion
	public void SetAllActivityButtonCompToUnselect()
	{
		for (int i = 0, imax = this.mActivityButtonComps.Count; i < imax; i ++)
		{
			this.mActivityButtonComps[i].SetSelect(false);
		}
	}
	#region U3D 内部调用
	/// <summary>
	/// Runs the stored close callback first, then hides the window and calls the newbie-teach and
	/// main scene teach hooks; ClosePanel passes null because the argument is not read.
	/// </summary>
	private void BtnCallback_Close(GameObject obj)
	{
		if(this.mCloseCallback != null)
		{
			this.mCloseCallback();
		}
		this.gameObject.SetActive(false);
        KCoreManager.sGetConnectPanel().mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New2_ClickCloseActivityLevelUpPanel);
        this.mMainSceneManager.TryToOpenMainSceneTeach();
	}
	#endregion
}
