/*
 * Adds the Unity presentation and player controls on top of the battle logic: hero scene objects
 * and UI panels, fight/KO animations, scripted speech, the result flow, the quick-play toggle, the
 * skip countdown and newbie guides. InitBattle must follow construction, because it stores the
 * battle manager that every override uses and then calls StartBattle. The SetState override can
 * reroute START/FIGHT into STATE_START_WORD and NEXT into STATE_END_WORD, keeping the target in
 * lastState; UpdateLogic goes back to that target once the script has no more lines. Both the
 * normal BattleEnd path and BattleJump lead to PlayBattleEnd, with isEndHandled keeping BattleJump
 * from running a second time.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using LitJson;

public class SKBattleMainEX : SKBattleMain
{
	/// <summary>
	/// Assigned only in InitBattle; the hero setup, UI and state overrides all dereference it.
	/// </summary>
	public SKBattleManager battleManager;
	
	public GameObject backGround;
	
	private bool isPlayQuick;
	
	/// <summary>
	/// Server result for this battle; once it is set, PlayBattleEnd shows it instead of sending the
	/// result again.
	/// </summary>
	public JsonData resultData;
	
	/// <summary>
	/// Left null unless InitWinWord sets them; BattleEnd plays a word only when one is present.
	/// </summary>
	public string selfWinWord;
	public string opWinWord;
	
	/// <summary>
	/// Sum of the frame count and both heroes' state values, used as a progress fingerprint by
	/// CheckBattleProcSafe.
	/// </summary>
	public int lastFrame;
	/// <summary>
	/// Real seconds the fingerprint has stayed the same; reaching FRAME_DURATION_MAX forces
	/// BattleJump.
	/// </summary>
	public float frameDuration;
	public const float FRAME_DURATION_MAX = 10f;
	
	/// <summary>
	/// Team combo texts for each whole side, computed once in the constructor for the explain
	/// panels.
	/// </summary>
	private List<string> selfHeroCombAll;
	private List<string> opHeroCombAll;
	
	/// <summary>
	/// Seconds left before the jump button is allowed; -1 means there is no countdown.
	/// </summary>
	public float skipTime;
	
	/// <summary>
	/// State that a speech state returns to once the script has no more lines.
	/// </summary>
	public int lastState;
	
	private bool isEndHandled;
	
	/// <summary>
	/// Scene spawn points for the self and op hero objects.
	/// </summary>
	private Vector3 selfHeroZero = new Vector3(204, 102, 300);
	private Vector3 opHeroZero = new Vector3(756, 102, 300);
	
	public SKBattleMainEX(NetActionBattle battle_type, JsonData jsonData, int scriptType, JsonData battleScript) : base(battle_type, jsonData, scriptType, battleScript)
	{
		// Win words are only set up when scriptType is 0 or less.
		if (scriptType <= 0)
			InitWinWord(jsonData);
		
		selfHeroCombAll = GetHeroCombALL(selfHeroList);
		opHeroCombAll = GetHeroCombALL(opHeroList);
	}
	
	/// <summary>
	/// The self word comes only from the JSON. The op word falls back to a localized roar picked by
	/// an index in 0..pkWinRoar.Count-1.
	/// </summary>
	public void InitWinWord(JsonData jsonData)
	{
		int t_rand = SKBattleDataManager.RandRange(0,KMulLanguageData.pkWinRoar.Count-1);
		
		if (jsonData["self_list"].Contains("win_word"))
			selfWinWord = jsonData["self_list"]["win_word"].toString();
		
		if (jsonData["op_list"].Contains("win_word"))
			opWinWord = jsonData["op_list"]["win_word"].toString();
		else 
			opWinWord = KMulLanguage.sGetWinWordText(t_rand);
	}
	
	public List<string> GetHeroCombALL(SKHero[] heroArr)
	{
		int[] heroIDArr = new int[heroArr.Length];
		for (int i = 0; i < heroIDArr.Length; i++)
		{
			heroIDArr[i] = heroArr[i].hero_id;
		}
		
		return MercenaryScript.sGetTeamSkillStrAll(heroIDArr);
	}
	
	public List<string> GetHeroComb(int hero_id, SKHero[] heroArr)
	{
		int[] heroIDArr = new int[heroArr.Length];
		for (int i = 0; i < heroIDArr.Length; i++)
		{
			heroIDArr[i] = heroArr[i].hero_id;
		}
		
		return MercenaryScript.sGetTeamSkillStr(hero_id, heroIDArr);
	}
	
	/// <summary>
	/// Joins the entries with newlines and no trailing newline; for example, ["A","B"] gives
	/// "A\nB". A null or empty list yields the localized no-combo text.
	/// </summary>
	public string GetComboExplain(List<string> list)
	{
		if (list == null || list.Count <= 0)
			return KMulLanguage.sGetText("S_BATTLE_NO_COMBO");
		
		StringBuilder sb = new StringBuilder(string.Empty);
		for (int i = 0; i < list.Count; i++)
		{
			sb.Append(list[i]);
			
			if (i < list.Count - 1)
				sb.Append("\n");
		}
		
		return sb.ToString();
	}
	
	public void SetComboExplain()
	{
		battleManager.mUIConsole.SetComboExplainLeft(GetComboExplain(selfHeroCombAll));
		battleManager.mUIConsole.SetComboExplainRight(GetComboExplain(opHeroCombAll));
	}
	
	///////////////////// Init ////////////////////
	public void InitBattle(SKBattleManager battleManager)
	{
		KLoadManager.SetRelaeseCallback(SKBattleDataManager.sReleaseAll);
		
		this.battleManager = battleManager;
		
		InitPlayQuick();
		InitButtonEvent();
		
		SKBattleNumberManager.sInstance(battleManager.numberAnim);
		
		backGround = (GameObject)MonoBehaviour.Instantiate(SKBattleDataManager.sGetInst().backGroundObj);
		backGround.transform.parent = battleManager.battleScreen.transform;
		
		SKFXManager.sGetInst().InstantiateFXObj();
		SKFXManager.sGetInst().InitAYFXWord(battleManager.ayFXArr);
		
		SKScreenShake.SetGObj(battleManager.battleScreen);
		
		battleManager.menuResult.Reset();
		
		StartBattle();
		
		battleManager.mUIConsole.SetStoryBattle(SKBattleDataManager.sIsStoryBattle());
		
		SetComboExplain();
		
		battleManager.BattleGuide();
		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Battle_PlayQuick);
	}
	
	/// <summary>
	/// When a script exists and wants lines spoken at this point, the requested state is swapped
	/// for a speech state and kept in lastState. After the lines are spoken, UpdateLogic calls this
	/// method again with lastState, the script check fails, and the original state is entered.
	/// </summary>
	public override void SetState(int state)
	{
		if (battleScript != null)
		{
			if (state == STATE_START || state == STATE_FIGHT)
			{
				if (battleScript.IsActionStartSpeak(selfCurHeroId, opCurHeroId))
				{
					lastState = state;
					state = STATE_START_WORD;
				}
			}
			else if (state == STATE_NEXT)
			{
				if (battleScript.IsActionEndSpeak(selfCurHeroId, opCurHeroId, IsSelfWin()))
				{
					lastState = state;
					state = STATE_END_WORD;
				}
			}
		}
		
		base.SetState(state);
		
		// Switches on the possibly substituted state, so the start sound, BGM and property guide
		// run only once STATE_START is really entered.
		switch (state)
		{
			case STATE_START:
			{
				SKSoundManager.sPlaySE(BattleSE.Start);
				
				SKSoundManager.sBgmStart();
				
				StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Battle_Property);
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Refreshes both side panels, the replay button and the data manager's random generator from
	/// the same seed after the base setup.
	/// </summary>
	public override void StartBattle()
	{
		base.StartBattle();
		
		battleManager.heroUILeft.SetHeroList(selfCurHeroId, selfHeroList);
		battleManager.heroUIRight.SetHeroList(opCurHeroId, opHeroList);
		
		SetReplayBtn();
		
		SKBattleDataManager.InitRandom(seed);
		
		InitSkipTime();
	}
	
	/// <summary>
	/// Clears all effects before the losing side's hero object is replaced, then refreshes both
	/// panels with the new indices.
	/// </summary>
	public override bool StartNextRound()
	{
		SKFXManager.sResetFXAll();
		
		bool result = base.StartNextRound();
		
		battleManager.heroUILeft.SetHeroList(selfCurHeroId, selfHeroList);
		battleManager.heroUIRight.SetHeroList(opCurHeroId, opHeroList);
		
		return result;
	}
	
	public override void RestartBattle()
	{
		// Cleared so the end flow can run again in the restarted battle.
		isEndHandled = false;
		SKFXManager.sResetFXAll();
		SKBattleDataManager.sSetReplay(true);
		
		battleManager.heroUILeft.Reset();
		battleManager.heroUIRight.Reset();
		
		base.RestartBattle();
	}
	
	/// <summary>
	/// Releases the UI panels and background and clears the manager's back-reference before
	/// base.Release. Base.Release then reaches this class's SetState with STATE_LOADING, which uses
	/// no manager member.
	/// </summary>
	public override void Release()
	{
		battleManager.heroUILeft.Release();
		battleManager.heroUIRight.Release();
		
		GameObject.Destroy(backGround);
		backGround = null;
		
		battleManager.battleMain = null;
		
		battleManager = null;
		
		base.Release();
	}
	
	/// <summary>
	/// Releases the old hero's scene object, selects the new hero through the base, then builds its
	/// object at the self spawn point with facing 1 and binds it to the left panel. The new hero's
	/// combo labels pop up to the left.
	/// </summary>
	public override void SetLeftHero()
	{
		if (selfHero != null)
			selfHero.ReleaseHeroObj();
		
		base.SetLeftHero();
		
		SKHeroObj heroObj = new SKHeroObj(selfHeroList[selfCurHeroId]);
		heroObj.SetParent(battleManager.battleScreen.transform);
		heroObj.InitPosition(selfHeroZero, Vector3.one, 1);
		
		heroObj.SetStartPos();
		
		heroObj.InitPetTransform();
		selfHero.InitManager(this, heroObj, battleManager.heroUILeft);
		
		List<string> heroCombList = GetHeroComb(selfHero.hero_id, selfHeroList);
		if (heroCombList != null && heroCombList.Count > 0)
		{
			Vector3 pos = new Vector3(-300, 0, 0);
			
			SKShowLabelList.StartShowCombo(heroCombList, battleManager.mUIConsole.labelComboP.transform, pos);
		}
	}
	
	public override void SetRightHero()
	{
		if (opHero != null)
			opHero.ReleaseHeroObj();
		
		base.SetRightHero();
		
		Vector3 scale = Vector3.one;
		
		// On a big-boss battle, the last op hero is scaled to 1.15 if it can be a boss.
		if (SKBattleDataManager.IsBattleBigBoss() 
			&& opCurHeroId == opHeroList.Length - 1
			&& opHeroList[opCurHeroId].CanBeBoss())
			scale = new Vector3(1.15f, 1.15f, 1f);
		
		SKHeroObj heroObj = new SKHeroObj(opHeroList[opCurHeroId]);
		heroObj.SetParent(battleManager.battleScreen.transform);
		// Facing -1 mirrors the op hero so it faces the self side.
		heroObj.InitPosition(opHeroZero, scale, -1);
		heroObj.SetStartPos();
		
		heroObj.InitPetTransform();
		opHero.InitManager(this, heroObj, battleManager.heroUIRight);
		
		List<string> heroCombList = GetHeroComb(opHero.hero_id, opHeroList);
		if (heroCombList != null && heroCombList.Count > 0)
		{
			Vector3 pos = new Vector3(300, 0, 0);
			
			SKShowLabelList.StartShowCombo(heroCombList, battleManager.mUIConsole.labelComboP.transform, pos);
		}
	}
	
	/// <summary>
	/// Marks the end as handled so BattleJump cannot run it again, and resets the time scale. It
	/// writes is_win into the outgoing request when one exists. The result screen follows 2 seconds
	/// later if a win word plays, otherwise 1 second later.
	/// </summary>
	public override void BattleEnd()
	{
		isEndHandled = true;
		SKTimeScale.ResetDefault();
		
		bool isWin = false;
		if (winner == WINNER_SELF)
		{
			if (selfWinWord != null)
			{
				isWin = true;
				selfHero.heroObj.PlayWinWord(selfWinWord);
			}
		}
		else
		{
			if (opWinWord != null)
			{
				isWin = true;
				opHero.heroObj.PlayWinWord(opWinWord);
			}
		}
		
		if(SKBattleDataManager.netSendJson != null)
		{
			SKBattleDataManager.netSendJson["is_win"].AsInt = winner == WINNER_SELF ? 1 : 0;
		}
		
		if (isWin)
			KDelayEventExecutor.sDelayExecute(PlayBattleEnd, 2f);
		else
			KDelayEventExecutor.sDelayExecute(PlayBattleEnd, 1f);
	}
	
	/// <summary>
	/// Stops the clock first. In jump-result mode the battle exits at once. Replays show the stored
	/// result. Otherwise the result is sent only while none has been received, and its callback
	/// shows the result.
	/// </summary>
	public void PlayBattleEnd()
	{
		PauseTime();
		
		if (SKBattleDataManager.IsBattleJumpResult())
		{
			EventBtnStop(null);
			return;
		}
		
		if (battle_type == NetActionBattle.REPLAY)
			ShowBattleResult();
		else if (resultData == null)
			SKBattleDataManager.SendBattleResult(battleManager.connectPanel, BattleResultCallBack, PlayBattleEnd);
		else
			ShowBattleResult();
	}
	
	///////////////////// Update ////////////////////
	public override void UpdateFrame()
	{
		SKTimeScale.UpdateFrame();
		
		if (SKBattleDataManager.sIsPause())
			return;
		
		UpdateLogic();
		
		if (selfHero.heroObj != null)
			selfHero.heroObj.UpdateFrame();
		
		if (opHero.heroObj != null)
			opHero.heroObj.UpdateFrame();
		
		SKFXManager.sUpdateFXAll();
		
		UpdateTime();
		
		UpdateSkipTime();
		
		CheckRoundOut();
		
		CheckBattleProcSafe();
		TouchToJump();
	}
	
	/// <summary>
	/// Handles the presentation-only states that the base switch ignores.
	/// </summary>
	public override void UpdateLogic()
	{
		base.UpdateLogic();
		
		switch (state)
		{
			case STATE_FIGHT:
			{
				// Step 0 starts the fight animation once; later frames wait for it to stop, then
				// hide it and enter STATE_START.
				if (step == 0)
				{
					battleManager.smFinghtKO.gameObject.SetActive(true);
					battleManager.smFinghtKO.Play("fight");
					
					step++;
				}
				else
				{
					if (!battleManager.smFinghtKO.isPlaying)
					{
						battleManager.smFinghtKO.gameObject.SetActive(false);
						
						SetState(STATE_START);
					}
				}
				
				break;
			}
			case STATE_KO:
			{
				// Same two-phase pattern for the KO animation, which leads into STATE_NEXT.
				if (step == 0)
				{
					battleManager.smFinghtKO.gameObject.SetActive(true);
					battleManager.smFinghtKO.Play("ko");
					
					step++;
				}
				else
				{
					if (!battleManager.smFinghtKO.isPlaying)
					{
						battleManager.smFinghtKO.gameObject.SetActive(false);
						
						SetState(STATE_NEXT);
					}
				}
				
				break;
			}
			case STATE_START_WORD:
			{
				// Waits until neither side is speaking, then asks the script again. A side value
				// of 0 plays the line on the self hero, anything else on the op hero; when the
				// script has nothing more, lastState is entered.
				if (!selfHero.heroUI.IsSpeaking() && !opHero.heroUI.IsSpeaking())
				{
					if (battleScript.IsActionStartSpeak(selfCurHeroId, opCurHeroId))
					{
						JsonData jsonData = battleScript.GetData();
						int side = jsonData["side"].toInt();
						string str = jsonData["word"].toString();
						
						if (jsonData["side"].toInt() == 0)
							selfHero.heroObj.PlayWinWord(str);
						else
							opHero.heroObj.PlayWinWord(str);
					}
					else
						SetState(lastState);
				}
				
				break;
			}
			case STATE_END_WORD:
			{
				if (!selfHero.heroUI.IsSpeaking() && !opHero.heroUI.IsSpeaking())
				{
					if (battleScript.IsActionEndSpeak(selfCurHeroId, opCurHeroId, IsSelfWin()))
					{
						JsonData jsonData = battleScript.GetData();
						int side = jsonData["side"].toInt();
						string str = jsonData["word"].toString();
						
						if (jsonData["side"].toInt() == 0)
							selfHero.heroObj.PlayWinWord(str);
						else
							opHero.heroObj.PlayWinWord(str);
					}
					else
						SetState(lastState);
				}
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Watchdog for STATE_MAIN. Example: if frame count plus both hero states stays at the same sum
	/// for 10 real seconds, the battle jumps to its end.
	/// </summary>
	public void CheckBattleProcSafe()
	{
		if (state == STATE_MAIN)
		{
			int tempSum = battleTime.frameCount + selfHero.state.state + opHero.state.state;
			
			if (lastFrame != tempSum)
			{
				lastFrame = tempSum;
				
				frameDuration = 0f;
			}
			else
			{
				frameDuration += Time.deltaTime;
				
				if (frameDuration >= FRAME_DURATION_MAX)
				{
					BattleJump();
				}
			}
		}
	}
	
	/// <summary>
	/// In jump-result mode a click ends the battle, but only after the self side has moved past its
	/// first hero.
	/// </summary>
	public void TouchToJump()
	{
		if (SKBattleDataManager.IsBattleJumpResult())
		{
			if (Input.GetMouseButtonDown(0) && selfCurHeroId > 0)
			{
				BattleJump();
			}
		}
	}
	
	///////////////////// Battle Result ////////////////////
	public void SetResultData(JsonData jsonData)
	{
		resultData = jsonData;
	}
	
	/// <summary>
	/// Stores the server's result_data both in the data manager and locally before showing it.
	/// </summary>
	public void BattleResultCallBack(JsonData jsonData)
	{
		SKBattleDataManager.SetResultData(jsonData["result_data"]);
		SetResultData(jsonData["result_data"]);
		ShowBattleResult();
	}
	
	public void ShowBattleResult()
	{
		SKSoundManager.sBgmStop();
		
		// On a loss, the result screen also gets the current self hero's skill count and the team
		// size for its recommendation.
		if (!resultData["is_win"].toBool())
			battleManager.menuResult.SetRecmmendLose(selfHero.GetSkillCount(), selfHeroList.Length);
		
		battleManager.menuResult.ShowBattleResult(resultData);
	}
	
	///////////////////// Play Quick ////////////////////
	public void InitPlayQuick()
	{
		int tempPlayQuick = 0;
		
		if (CanQuickPlay())
		{
			string keyStr = ValvaVio_Caches.sLoginCharInfo.char_uid + KCoreManager.sGetPersistDataKey(Local_Persist_Key.BATTLE_PLAY_QUICK);
			tempPlayQuick = PlayerPrefs.GetInt(keyStr, 0);
		}
		
		SetPlayQuick(tempPlayQuick == 1 ? true : false);
	}
	
	public void SavePlayQuick()
	{
		if (CanQuickPlay())
		{
			string keyStr = ValvaVio_Caches.sLoginCharInfo.char_uid + KCoreManager.sGetPersistDataKey(Local_Persist_Key.BATTLE_PLAY_QUICK);
			PlayerPrefs.SetInt(keyStr, isPlayQuick ? 1 : 0);
		}
	}
	
	/// <summary>
	/// Writes STATE_END directly instead of calling SetState, so BattleEnd and its win word are
	/// skipped, and goes straight to the result flow.
	/// </summary>
	public void BattleJump()
	{
		if (isEndHandled)
			return;
		isEndHandled = true;
		
		SKTimeScale.ResetDefault();
		
		state = STATE_END;
		
		PlayBattleEnd();
	}
	
	public void SetReplayBtn()
	{
		battleManager.mUIConsole.SetBtnReplay(SKBattleDataManager.sIsReplay());
	}
	
	/// <summary>
	/// Example: with FIGHT_QUICK_PLAY at 5, level 4 already passes because of the -1.
	/// </summary>
	public bool CanQuickPlay()
	{
		return ValvaVio_Caches.sCharData.mLevel >= KGameData.sJsObjData_GameStaticValues["FIGHT_QUICK_PLAY"].toInt() - 1;
	}
	
	public bool CheckPlayQuick()
	{
		// The dialog shows the unmodified config value as the required level.
		if (!CanQuickPlay())
		{
			int tempVal = KGameData.sJsObjData_GameStaticValues["FIGHT_QUICK_PLAY"].toInt();
			battleManager.connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_BATTLE_OPEN_QUICK", tempVal));
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Jumping is allowed in replays, friend battles, VIP-jump battles or once the skip countdown
	/// is over. Otherwise the first VIP tier with skip_battle of 1 or more is shown; if no tier has
	/// it, the index equals the tier count.
	/// </summary>
	public bool CheckJump()
	{
		if (SKBattleDataManager.sIsReplay() || battle_type == NetActionBattle.FRIEND
			|| SKBattleDataManager.sIsVIPBattleJump() || IsSkipTime())
			return true;
		
		int i = 0;
		for (; i < KGameData.sJSData_VipData.Count; i++)
		{
			if (KGameData.sJSData_VipData[i]["skip_battle"].toInt() >= 1)
				break;
		}
		
		battleManager.connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_BATTLE_OPEN_JUMP", i));
		return false;
	}
	
	/// <summary>
	/// Besides storing the flag, this swaps the play button sprite and switches the global time
	/// scale. The button blinks only for unlocked players below level 10.
	/// </summary>
	public void SetPlayQuick(bool isQuick)
	{
		isPlayQuick = isQuick;
		
		if (isPlayQuick == true)
		{
			battleManager.mUIConsole.SetPlaySprite("movie_quick");
			battleManager.mUIConsole.ResetBtnPlay();
			
			SKTimeScale.BattlePlayQuick();
		}
		else
		{
			battleManager.mUIConsole.SetPlaySprite("movie_play");
			if(CanQuickPlay() && ValvaVio_Caches.sCharData.mLevel<10)
			{
				battleManager.mUIConsole.SetBtnPlayBlink();
			}
			
			SKTimeScale.BattlePlayNormal();
		}
	}
	
	///////////////////// Event ////////////////////
	public void InitButtonEvent()
	{
		UIEventListener.Get(battleManager.mUIConsole.btnPlay.gameObject).onClick = EventBtnPlay;
		UIEventListener.Get(battleManager.mUIConsole.btnReplay.gameObject).onClick = EventBtnReplay;
		
		// In replays and jump-result mode the stop button leaves at once; otherwise it goes
		// through the CheckJump gate.
		if (battle_type == NetActionBattle.REPLAY || SKBattleDataManager.IsBattleJumpResult())
			UIEventListener.Get(battleManager.mUIConsole.btnStop.gameObject).onClick = EventBtnStop;
		else
			UIEventListener.Get(battleManager.mUIConsole.btnStop.gameObject).onClick = EventBtnJump;
		
		
		
		UIEventListener.Get(battleManager.menuResult.btnOK.gameObject).onClick = EventBtnStop;
		UIEventListener.Get(battleManager.menuResult.btnReplay.gameObject).onClick = EventBtnReplay;
		UIEventListener.Get(battleManager.menuResult.btnNext.gameObject).onClick = EventBtnNext;
	}
	
	public void EventBtnPlay(GameObject go)
	{
		if(KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Battle_PlayQuick))
			SKBattleDataManager.sSetPause(false);
		
		if (!SKBattleDataManager.sIsReplay())
		{
			if (!CheckPlayQuick())
				return;
		}
		
		SetPlayQuick(!isPlayQuick);
		SavePlayQuick();
	}
	
	/// <summary>
	/// Reloads the saved quick-play choice before restarting and hides the result menu.
	/// </summary>
	public void EventBtnReplay(GameObject go)
	{
		InitPlayQuick();
		RestartBattle();
		battleManager.menuResult.Reset();
	}
	
	public void EventBtnJump(GameObject go)
	{
		if (!CheckJump())
			return;
		
		BattleJump();
	}
	
	public void EventBtnNext(GameObject go)
	{
		SetPlayQuick(false);
		
		// retryType 2 moves to the next battle, 1 retries, and any other value does nothing.
		if (battleManager.menuResult.retryType == 2)
			SKBattleDataManager.NextBattle(battleManager.connectPanel);
		else if (battleManager.menuResult.retryType == 1)
			SKBattleDataManager.BattleRetry(battleManager.connectPanel);
	}
	
	public static void EventBtnStop(GameObject go)
	{
		SKTimeScale.ResetDefault();
		SKBattleDataManager.EndBattle();
	}
	
	///////////////////// Skip Time ////////////////////
	public void InitSkipTime() 
	{
		// Replays, friend battles and VIP-jump battles have no countdown, so the timer sprite is
		// hidden.
		if (SKBattleDataManager.sIsReplay() || battle_type == NetActionBattle.FRIEND 
			|| SKBattleDataManager.sIsVIPBattleJump())
			{
				battleManager.spriteTime.gameObject.SetActive(false);
				skipTime = -1;
			}
		else
			skipTime = KGameData.sJsObjData_GameStaticValues["BATTLE_SKIP_TIME"].toInt();
	}
	
	public bool IsSkipTime()
	{
		if (skipTime <= 0)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Counts down by fixedDeltaTime on each call and sets the fill to remaining time over total
	/// time; for example, 2.5 of 5 gives 0.5. At zero or below it parks at -1 and hides the sprite,
	/// which stops UpdateSkipTime.
	/// </summary>
	public void SetLabelSkipTime()
	{
		if (skipTime <= 0)
		{
			skipTime = -1;
			battleManager.spriteTime.gameObject.SetActive(false);
		}
		else
		{
			skipTime -= Time.fixedDeltaTime;
			
			battleManager.spriteTime.fillAmount = skipTime / KGameData.sJsObjData_GameStaticValues["BATTLE_SKIP_TIME"].toInt();
		}
	}
	
	public void UpdateSkipTime()
	{
		if (skipTime >= 0)
			SetLabelSkipTime();
	}
	
	public void StartNewGuide(KNewbieTeachManager.KNewbieTeach step)
	{
		// Closes the guide whose enum value is one below this step before opening this one.
		KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep((KNewbieTeachManager.KNewbieTeach)((int)step-1));
		
		GameObject tObj = null;
		string[] str = null;
		bool isLeft = false;
		switch(step)
		{
			case KNewbieTeachManager.KNewbieTeach.New_Battle_PlayQuick:
				// Skipped if quick play is already on, the guide is not due, or quick play is
				// still locked.
				if(isPlayQuick||!KNewbieTeachManager.sCheckForTeach(step)||(!CanQuickPlay()))
					return;
				tObj = battleManager.mUIConsole.btnPlay.gameObject;
				isLeft = true;
				str = new string[]{"点击开启快速战斗"};
				SKBattleDataManager.sSetPause(true);
				break;
			case KNewbieTeachManager.KNewbieTeach.New_Battle_Property:
				if(!KNewbieTeachManager.sCheckForTeach(step))
					return;
				tObj = battleManager.mUIConsole.tweenPropertyBtn[1].gameObject;
				isLeft = true;
				str = new string[]{"点击查看对方属性"};
				SKBattleDataManager.sSetPause(true);
				break;
		}
		
		KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(step,str,tObj,isLeft);
	}
}
