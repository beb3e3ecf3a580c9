/*
 * Drives the end-of-battle result panel: it plays a win or loss effect, builds reward icons, and
 * animates the experience bar. It lists result rows, offers a retry or next-stage button, shows
 * recommendation shortcuts after a loss and handles an optional reward chest. Call Reset before
 * each use. ShowBattleResult then runs the flow: win or loss, rewards, the SKBattleDataManager
 * result callback, optional mission results, then the experience bar, level-up popup and result
 * rows. Rows queued through AddResultData before ShwoResultDataList runs are the ones shown. In
 * replays, rewards, mission results, experience and rows are all skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/**
 * 战斗结果界面
 */
public class SKBattleUIMenuResult : MonoBehaviour
{
	/// <summary>
	/// Offsets along y for result rows; RESULT_INTEVAL_Y is the step that moves the experience bar
	/// and row list down when an extra line is placed above them.
	/// </summary>
	public const float RESULT_POS_Y_START = 125.0f;
	public const float RESULT_INTEVAL_Y = 30.0f;
	public const float loseResutlPosY = 0.0f;
	
	public KConnectPanel connectPanel;
	
	public GameObject menu;
	
	public GameObject resultNormal;
	public GameObject resultWin;
	public GameObject resultLose;
	
	public UIButton btnReplay;
	public UIButton btnNext;
	public UIButton btnOK;
	
	public UILabel labelReplay;
	public UILabel labelNext;
	public UILabel labelOK;
	
	public UISprite[] btnSpriteArr;
	
	public UIEventListener[] recommendArr;
	public UILabel[] labelRecArr;
	
	public GameObject invent;
	public UIDraggablePanel rewardPanel;
	public UIGrid rewardGrid;
	
	public UILabel labelResult;
	
	public SKRecommend recommend_left;
	public SKRecommend recommend_right;
	
	public GameObject[] rewardList;
	public GotInvenInfoScript inventInfo;
	/// <summary>
	/// Reward array taken from the result JSON. Reward icon objects are named by their index into
	/// it, which ShowInventInfo parses back. Once it is set, ShowReward builds nothing more.
	/// </summary>
	JsonData _inventJsonArr;
	
    public GameObject rewardChest;
	/// <summary>
	/// Set to -1 by Reset, to 1 by SetRetry and to 2 by SetNext.
	/// </summary>
	public int retryType; //1表示重试 ， 2表示下一关
	
	public UICamera uiCamera;
	
	public SKActionBar expActionBar;
	public SKResultMission resultMission; //后续相关的任务显示

	public GameObject resultListObj;
	public ResultDataObj resultDataObj;

	/// <summary>
	/// Rows queued by AddResultData; created on first add and read by ShwoResultDataList.
	/// </summary>
	private List<ResultData> resultDataList;
	
	/// <summary>
	/// Request action and payload kept by SetRewardChest until the chest is clicked.
	/// </summary>
	NetAction _action;
	string _sendJson;
	
	/// <summary>
	/// Turns off mouse and touch on the UI camera, so the panel ignores input while the level-up
	/// delay runs; ShowLevelUp turns it back on.
	/// </summary>
	public void InputDisable()
	{
		uiCamera.useMouse = false;
		uiCamera.useTouch = false;
	}
	
	public void InputEnable()
	{
		uiCamera.useMouse = true;
		uiCamera.useTouch = true;
	}

    private void Init()
    {
		// Init runs on every Reset. Handlers are assigned with = rather than +=, so repeated
		// resets leave one click handler per recommend button.
		labelReplay.text = KMulLanguage.sGetText("S_BATTLE_REPLAY");
		labelOK.text = KMulLanguage.sGetText("S_CONFIRM");
		
        KMulLanguage.sSetLabelText(labelRecArr, new string[]{"S_BATTLE_REC_0", "S_BATTLE_REC_1", "S_BATTLE_REC_2", "S_BATTLE_REC_3", "S_BATTLE_REC_4"});

        for (int i = 0; i < recommendArr.Length; i++)
        {
            recommendArr[i].onClick = BtnEventRecommend;
        }
    }

    //重置
    public void Reset()
    {
		Init();
        // Zero scale plus a reset, enabled tween makes the menu pop in from nothing each time it
        // is shown again.
        menu.transform.localScale = Vector3.zero;
		UITweener uiTween = menu.GetComponent<UITweener>();
		uiTween.enabled = true;
		uiTween.Reset();

        recommend_left.Reset();
        recommend_right.Reset();
        resultWin.SetActive(false);
        resultLose.SetActive(false);
		btnNext.gameObject.SetActive(false);
        
        menu.SetActive(false);
		
		UITweener tween = rewardChest.GetComponent<UITweener>();
		tween.enabled = true;
		tween.Reset();
		rewardChest.SetActive(false);

        // -1 means neither retry nor next has been chosen yet.
        retryType = -1;
    }
	
    //显示战斗结果
    public void ShowBattleResult(JsonData resultData)
    {
		// The result JSON must contain is_win; the outcome picks the win or lose layout before
		// anything else is built.
		bool win = resultData["is_win"].toBool();
		bool replay = SKBattleDataManager.sIsReplay();
        if (win)
        {
            ShowWin();
        }
        else
        {
            ShowLose();
        }
        
        if (!replay)
        {
        	ShowReward(resultData);
        }
		// This runs before ShowBattleResultEx, so rows added here with AddResultData are present
		// when the list is drawn at the end of the flow.
		SKBattleDataManager.RunResultCallBack(this, resultData);

		ShowBattleResultEx(resultData);
    }
    
    public void ShowBattleResultEx(JsonData resultData)
    {
    	if (SKBattleDataManager.sIsReplay())
    	{
    		return;
    	}
    	
    	//任务结果要检查一下
    	if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
    	{
    		resultMission.InitAndStart(resultData, new CallBackResult(ShowBattleResultLast));
    		expActionBar.gameObject.transform.localPosition += new Vector3(0,-SKBattleUIMenuResult.RESULT_INTEVAL_Y,0);
    		resultListObj.gameObject.transform.localPosition += new Vector3(0, -SKBattleUIMenuResult.RESULT_INTEVAL_Y, 0);
		}
		else
		{
	    	ShowBattleResultLast(resultData);
		}
    }
    
    public void ShowBattleResultLast(JsonData resultData)
    {
    	//显示经验信息
    	PlayExpActionBar(resultData);
    	
    	// A level-up disables input and starts a 1.5 s iTween; on completion iTween calls
    	// ShowLevelUp by name with the result JSON, so the method name must match that string.
    	if(resultData.Contains("level_up"))
        {
			InputDisable();
			iTween.MoveTo(gameObject, iTween.Hash("time", 1.5f, "oncomplete", "ShowLevelUp", "oncompleteparams", resultData));
        }
        
        ShwoResultDataList();
    }

    public void PlayExpActionBar(JsonData json)
    {
        // All three keys are required; if any is missing, no bar is shown and the row list is not
        // shifted.
        if (json.Contains("add_exp") && json.Contains("old_exp") && json.Contains("old_level"))
        {
            int exp = json["add_exp"].toInt();
            int expOld = json["old_exp"].toInt();
            int lvOld = json["old_level"].toInt();
            // The label level is fixed at old level + 1 before the loop, whatever number of levels
            // the loop crosses.
            int lvNew = lvOld + 1;

            // sCharLevelUpExp is indexed by level; an old level past the table end shows nothing.
            if (lvOld >= KGameData.sCharLevelUpExp.Length)
            {
                return;
            }

            int expNeed = KGameData.sCharLevelUpExp[lvOld];
            // Bar values count levels as whole units. With example values table[3]=100,
            // table[4]=200, old level 3, old exp 80 and gain 50: vOld is 0.8. The loop spends 20
            // to finish level 3, leaving 30, and moves to level 4 with vNew 1. The end result is 1
            // + 30/200 = 1.15.
            float vOld = (float)expOld / (float)expNeed;
            float vNew = 0;
            // Stops at the last table entry, so leftover experience there is shown as a fraction
            // of that last requirement.
            while (expOld + exp >= expNeed && lvOld + 1 < KGameData.sCharLevelUpExp.Length)
            {
                exp -= (expNeed - expOld);
                expOld = 0;
                lvOld++;
                expNeed = KGameData.sCharLevelUpExp[lvOld];
                vNew = vNew + 1;
            }
            vNew = vNew + ((float)(expOld + exp) / (float)expNeed);

            expActionBar.gameObject.SetActive(true);
            expActionBar.Play(lvNew, vOld, vNew, 0.7f, null);
            // The bar takes one row interval, so the result rows move down again.
            resultListObj.gameObject.transform.localPosition += new Vector3(0, -SKBattleUIMenuResult.RESULT_INTEVAL_Y, 0);
        }
    }

    public void AddResultDataNormal(string name, string data)
    {
    	AddResultData(ResultDataObj.TYPE.Normal, new string[]{name, data});
    }
    
    public void AddResultDataText(string text)
    {
    	// Null or empty text adds no row.
    	if (text == null || text.Equals(string.Empty))
    	{
    		return;
    	}
    	
    	AddResultData(ResultDataObj.TYPE.Text, text);
    }
    
    public void AddResultData(ResultDataObj.TYPE type, object data)
    {
    	// Replays collect no rows.
    	if (SKBattleDataManager.sIsReplay())
    	{
    		return;
    	}
    	
    	if (resultDataList == null)
    	{
    		resultDataList = new List<ResultData>();
    	}
    	
    	resultDataList.Add(new ResultData(type, data));
    }
    
    public void ShwoResultDataList()
    {
    	if (SKBattleDataManager.sIsReplay())
    	{
    		return;
    	}
    	
    	if (resultDataList == null || resultDataList.Count == 0)
    	{
    		return;
    	}
    	
    	for (int i = 0; i < resultDataList.Count; i++)
    	{
    		GameObject rD = GameObject.Instantiate(resultDataObj.gameObject) as GameObject;
    		rD.SetActive(true);
    		rD.transform.parent = resultListObj.transform;
    		rD.transform.localScale = Vector3.one;
    		// Rows are stacked 42 units apart downward from the list origin, in the order they
    		// were added.
    		rD.transform.localPosition = new Vector2(0, -i * 42f);
    		
    		ResultDataObj rDScript = rD.GetComponent<ResultDataObj>();
    		rDScript.Init(resultDataList[i]);
    	}
    }
    
    public void SetNext(bool hashNext)
    {
    	// Next and retry share btnNext; the stored retryType tells which meaning the button
    	// currently has.
    	retryType = 2;
        btnNext.gameObject.SetActive(hashNext);
        labelNext.text = KMulLanguage.sGetText("S_BATTLE_NEXT");
    }

    public void SetRetry(bool retry)
    {
    	retryType = 1;
        btnNext.gameObject.SetActive(retry);
        labelNext.text = KMulLanguage.sGetText("S_BATTLE_RETRY");
    }

    //设置下一关显示文字
    public void SetLabelNext(string name)
    {        
        labelNext.text = name;
    }
    
    #region ShowLevelUp
    /// <summary>
    /// Reached through the iTween completion set in ShowBattleResultLast; the object passed is the
    /// full result JSON, whose level_up entry feeds the level-up frame.
    /// </summary>
    private void ShowLevelUp(object obj)
    {
		InputEnable ();
		JsonData resultData = (JsonData)obj;
		connectPanel.mLevelupFrame.SetMessageList(resultData["level_up"], LevelUpOKCallBack);
    }
    
    private void LevelUpOKCallBack()
    {
        // After the level-up frame is confirmed, the guide moves to the step that points at
        // btnNext.
        StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Battle_NextBattle);
    }
    #endregion ShowLevelUp

    #region ShowWinLose
    //显示胜利
    private void ShowWin()
    {
		SKSoundManager.sPlaySE(BattleSE.Win);
        menu.SetActive(true);
        resultWin.SetActive(true);
        for (int i = 0; i < btnSpriteArr.Length; i++)
        {
            btnSpriteArr[i].spriteName = "16";
        }
    }
    #endregion ShowWinLose
    
    #region BtnEvent
    //点击推荐按钮 跳转到所指向的界面
    private void BtnEventRecommend(GameObject gObj)
    {
        // The time scale is restored before leaving the battle scene.
        SKTimeScale.ResetDefault();
        // Each recommend button's object name must be an integer 0–4; each value picks a target
        // panel. In mission battles values 0, 1, 2 and 4 reopen the mission screen on the matching
        // window. Value 3, and every value outside missions, loads the main scene on that
        // sub-panel.
        int type = int.Parse(gObj.name);
        switch (type)
        {
            case 0:
                if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_INVENTORY;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }
                else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.INVENTORY);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                }
            break;
            case 1:
                if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_SKILL;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }
                else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.SKILL);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                }
            break;
            case 2:
                if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_PET;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }
                else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.PET);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                }
            break;
            case 3:
                KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.BLACK_MARKET);
                KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
            break;
            case 4:
                if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_FORGE;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }
                else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.FORGE);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                }
                break;
        }
    }
    #endregion BtnEvent
    
    #region BtnCallBack

    #endregion BtnCallBack

    #region ShowLoseRecommend
    //显示战斗失败界面
    private void ShowLose()
    {	
		SKSoundManager.sPlaySE(BattleSE.Lose);		
        menu.SetActive(true);
        resultLose.SetActive(true);
        for (int i = 0; i < btnSpriteArr.Length; i++)
        {
            btnSpriteArr[i].spriteName = "22";
        }        
        // Only the recommend panels that report CanShow are displayed.
        ShowRecommend();
    }
    
    private void ShowRecommend()
    {
        if (recommend_left.CanShow())
        {
            recommend_left.Show();
        }
        if (recommend_right.CanShow())
        {
            recommend_right.Show();
        }
    }
    
    public void SetRecommend(SKRecommend.TYPE left, SKRecommend.TYPE right, bool showNow)
    {
    }
	
	public void SetRecmmendLose(int skillNum, int heroArrNum)
    {
    	// Neither side is initialized when the manager says recommendations are off.
    	if (SKBattleDataManager.IsNotShowRecommend())
    	{
    		return;
    	}
    	
		int charLV = ValvaVio_Caches.sCharData.mLevel;

		// Below 5 skills the pair is fixed to equipment and empty skill slot. Otherwise two random
		// types come from the character level, with the first one on the right.
		if (skillNum < 5)
		{
			recommend_left.Init(SKRecommend.TYPE.Equip);
			recommend_right.Init(SKRecommend.TYPE.Skill_Empty);
			return;
		}

		SKRecommend.TYPE[] types = SKRecommend.GetRandom(charLV, 2);
		recommend_right.Init(types[0]);
		recommend_left.Init(types[1]);
    }
    #endregion ShowLoseRecommend
    
    private void ShowReward(JsonData result)
    {
    	// A full package shows a message and builds no reward icons.
    	if (result.Contains("is_full"))
    	{
    		connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_BATTLE_PACKAGE_FULL"), OKCallBack);
    		return;
    	}
    	
    	// Does nothing without a reward array, or when rewards were already built for this panel
    	// instance.
    	if (!result.Contains("reward") || _inventJsonArr != null)
    	{
    		return;
    	}

    	_inventJsonArr = result["reward"];
		int num = _inventJsonArr.Count;
		rewardList = new GameObject[num];

        for (int i = 0; i < num; i++)
        {
            GameObject obj = GameObject.Instantiate(invent) as GameObject;
            rewardList[i] = obj;
			// The name stores the reward index so ShowInventInfo can find its JSON entry.
			obj.name = "" + i;
            obj.SetActive(true);
            obj.transform.parent = rewardGrid.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            UIEventListener.Get(obj).onClick = ShowInventInfo;

            InventoryGrid ivg = obj.GetComponent<InventoryGrid>();
            ivg.SetInventoryData(_inventJsonArr[i]);

            obj = null;
        }

        // Centers up to the first four cells. With example values cellWidth 100 and 6 rewards,
        // toShowNum is 4 and x = -100/2*3 = -150. More than four rewards stay to the right for the
        // draggable panel.
        int toShowNum = Math.Min(4, num);
        rewardGrid.transform.localPosition = new Vector3(-1 * rewardGrid.cellWidth / 2 * (toShowNum - 1), 0, 0);
    }
    
    private void OKCallBack()
    {
    }
    
    private void ShowInventInfo(GameObject gobj)
    {
    	int index = int.Parse(gobj.name);
    	connectPanel.mGotInvenInfo.SetInvenInfo(_inventJsonArr[index]);
    }
    
    public void SetRewardChest(NetAction action, string sendJson)
    {
    	// No payload means no chest is shown.
    	if (sendJson == null)
    	{
    		return;
    	}
    	
    	_action = action;
    	_sendJson = sendJson;
    	
    	rewardChest.SetActive(true);
    	// Clicking the chest sends the stored action, with its payload returned by
    	// RewardChestSendJson, through the connect panel.
    	UIEventListener.Get(rewardChest).onClick = RewardChestOnClik;
    }
    
    private void RewardChestOnClik(GameObject obj)
    {
    	RewardChestConnect();
    }
    
    private void RewardChestConnect()
    {
    	connectPanel.Connect(_action, RewardChestSendJson, RewardChestSuccess, RewardChestFailed);
    }
    
    private string RewardChestSendJson()
    {
    	return _sendJson;
    }
    
    /// <summary>
    /// The chest is hidden after any success. reward_type 1 looks up the mission's award data by
    /// stage and m_id in the mission table and shows it. Type 2 shows the package-full message.
    /// Other types only hide the chest.
    /// </summary>
    private void RewardChestSuccess(JsonData jsonData)
    {
    	rewardChest.SetActive(false);
    	
    	int type = jsonData["reward_type"].toInt();
		if (type == 1)
		{
			int stage = jsonData["stage"].toInt();
			int mId = jsonData["m_id"].toInt();
			String info = KGameData.sJSData_MissionData[stage]["missions"][mId]["m_award_data"].toString();
			KAwardShowUnit.sShowAwardUnit(info);
		}
		else if (type == 2)
		{
			connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_BATTLE_PACKAGE_FULL"));
		}
    }
    
    private void RewardChestFailed()
    {
    	rewardChest.SetActive(false);
    }
    
    /// <summary>
    /// Turns a mission result into result rows, sets the next or retry button and records level
    /// stats outside replays. Its parameters match the menu-and-result shape that RunResultCallBack
    /// passes.
    /// </summary>
    public static void MissionResultCallBack(SKBattleUIMenuResult menu, JsonData resultData)
    {
    	bool win = resultData["is_win"].toBool();
		if (win)
        {
			if (resultData.Contains("add_exp"))
			{
				int addExp = resultData["add_exp"].toInt();
				menu.AddResultData(ResultDataObj.TYPE.Exp, KGameDefine.LABEL_COLOR_EXP + "+" + addExp + "[-]");
			}
			
			if (resultData.Contains("money"))
			{
				int addMoney = resultData["money"].toInt();
				menu.AddResultData(ResultDataObj.TYPE.Money, KGameDefine.LABEL_COLOR_MONEY + "+" + addMoney + "[-]");
			}
			
			if (resultData.Contains("ap"))
			{
				int ap = resultData["ap"].toInt();
				int costAP = resultData["cost_ap"].toInt();
				// The AP row shows before -> after; with example values ap 50 and cost_ap 6 it
				// reads "50 -> 44". On a win cost_ap is read directly, while on a loss it defaults
				// to 0 when absent.
				int newAP = ap - costAP;
				menu.AddResultData(ResultDataObj.TYPE.AP, KGameDefine.LABEL_COLOR_AP + ap + " -> " + newAP + "[-]");
			}
	
			if (resultData.Contains("add_petfood"))
			{
				int addPetFood = resultData["add_petfood"].toInt();
				menu.AddResultData(ResultDataObj.TYPE.PetFood, "+" + addPetFood);
			}
			
			//发送统计信息
			int saveStage = SKBattleDataManager.netSendJson["stage"].AsInt;
			int saveMid = SKBattleDataManager.netSendJson["m_id"].AsInt;

        	// A win only offers the next button when the server sends next_mission, which is also
        	// stored as the next battle's data.
        	if (resultData.Contains("next_mission"))
        	{
	    		menu.SetNext(true);
        		SKBattleDataManager.sSetNextBattleData(resultData["next_mission"]);
        	}
	
			if (!SKBattleDataManager.sIsReplay())
			{
				if (resultData.Contains("chest_id"))
				{
					if (KCoreManager.GetInst().mConnectPanel != null)
					{
						KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow("奖励宝箱已放入礼包界面");
					}
				}
				
				Umeng.GA.FinishLevel(saveStage + "-" + saveMid);
			}
        }
        else
        {
	    	// A loss always offers retry through btnNext.
	    	menu.SetRetry(true);
	    	
	    	if (resultData.Contains("add_exp"))
			{
				int addExp = resultData["add_exp"].toInt();
				menu.AddResultData(ResultDataObj.TYPE.Exp, KGameDefine.LABEL_COLOR_EXP + "+" + addExp + "[-]");
			}
			
			if (resultData.Contains("ap"))
			{
				int ap = resultData["ap"].toInt();
				int costAP = 0;
				if (resultData.Contains("cost_ap"))
				{
					costAP = resultData["cost_ap"].toInt();
				}
				int newAP = ap - costAP;
				menu.AddResultData(ResultDataObj.TYPE.AP, KGameDefine.LABEL_COLOR_AP + ap + " -> " + newAP + "[-]");
			}
			
			//发送统计信息
			if (!SKBattleDataManager.sIsReplay())
			{
	    		int saveStage = SKBattleDataManager.netSendJson["stage"].AsInt;
				int saveMid = SKBattleDataManager.netSendJson["m_id"].AsInt;
		    	Umeng.GA.FailLevel(saveStage + "-" + saveMid);
			}
        }
    }
    
    //开启新手引导
	public void StartNewGuide(KNewbieTeachManager.KNewbieTeach step)
    {
		// Closes the guide step just before this one (enum value minus one), then opens this step.
		// Only New_Battle_NextBattle points at a control (btnNext); other steps open with a null
		// target.
		KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(step - 1);
        string[] ids = null;
        GameObject go = null;
        bool needSet = false;

        switch (step)
        {
            case KNewbieTeachManager.KNewbieTeach.New_Battle_NextBattle:
            go = btnNext.gameObject;
            break;
        }
		
		KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(step, ids, go, needSet);
    }
}
