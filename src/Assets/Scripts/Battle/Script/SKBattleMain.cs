/*
 * Runs a two-sided hero battle as a frame-driven state machine. The constructor builds each side's
 * hero list and optional treasure array from the battle JSON. StartBattle seeds the random
 * generator and puts the first hero of each side into play. After that, each UpdateFrame call runs
 * UpdateLogic, the hero objects, the battle clock and the round cap. SetState zeroes step and runs
 * the entry action of the new state, while UpdateLogic polls each tick until the current state's
 * condition is met. StartBattle must run before any UpdateFrame, because selfHero, opHero and
 * random are first assigned there.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SKBattleMain{
	// battle type
	public NetActionBattle battle_type;
	/// <summary>
	/// Battle description read by the constructor: seed, self_list, op_list and an optional
	/// action_data entry.
	/// </summary>
	public JsonData jsonData;
	/// <summary>
	/// Starts as an empty instance and is replaced when the JSON carries action_data; GetActionID
	/// and ContainActionData look it up by the current frame count.
	/// </summary>
	public SKBattleActionData actionData;
	public SKBattleTime battleTime;
	public SKBattleScript battleScript;
	
	// battle data
	public int winner;
	/// <summary>
	/// Index of the self hero now fighting; StartNextRound advances it only when the self hero has
	/// died.
	/// </summary>
	public int selfCurHeroId;
	public int opCurHeroId;
	public SKHero selfHero;
	public SKHero opHero;
	public SKHero[] selfHeroList;
	public SKHero[] opHeroList;
	public TreasureAY[] selfAYList;
	public TreasureAY[] opAYList;
	/// <summary>
	/// Read once in the constructor; StartBattle rebuilds random from it, so every restart draws
	/// the same sequence.
	/// </summary>
	public long seed;
	public KUtil.KRandom random;
	
	// battle main state
	public int state;
	/// <summary>
	/// Sub-step counter inside the current state, zeroed by every SetState; STATE_START and
	/// STATE_NEXT use it to split their work into two phases.
	/// </summary>
	public int step;
	/// <summary>
	/// Lets the fight intro (STATE_FIGHT) play only on the first opening; later openings go
	/// straight to STATE_START. RestartBattle clears it.
	/// </summary>
	private bool hasFight;
	
	private bool isExistWLHD;
	
	/// <summary>
	/// Raised through AddRoundCount; when it reaches roundMax, which StartBattle loads from the
	/// static game values, CheckRoundOut ends the battle.
	/// </summary>
	private int roundCount;
	private int roundMax;
	
	public const int WINNER_SELF = 1;
	public const int WINNER_OP = 2;
	
	// battle state
	public const int STATE_LOADING = 0;
	public const int STATE_INIT = 1;
	public const int STATE_OPENING = 2;
	public const int STATE_START = 3;
	public const int STATE_MAIN = 4;
	public const int STATE_NEXT = 5;
	public const int STATE_END = 6;
	public const int STATE_FIGHT = 7;
	public const int STATE_KO = 8;
	public const int STATE_START_WORD = 9;
	public const int STATE_END_WORD = 10;
	
	/// <summary>
	/// Each hero is created with its side's treasure array, which stays null when the side has no
	/// ay_list, plus a flag marking the self side. The battle is left in STATE_LOADING until
	/// StartBattle is called.
	/// </summary>
	public SKBattleMain(NetActionBattle battle_type, JsonData jsonData, int scriptType, JsonData jsonScript)
	{
		this.battle_type = battle_type;
		this.jsonData = jsonData;
		
		battleTime = new SKBattleTime();
		actionData = new SKBattleActionData();
		
		if (jsonData.Contains("action_data"))
			actionData = new SKBattleActionData(jsonData["action_data"].toString());
		
		if (jsonScript != null)
			battleScript = new SKBattleScript(jsonScript);
		
		seed = jsonData["seed"].toLong();
		
		// self data
		JsonData selfData = jsonData["self_list"];
		
		// self ay
		if (selfData.Contains("ay_list"))
			selfAYList = GetTreasureAYArr(selfData["ay_list"]);
		
		// self hero list
		int selfSize = selfData["hero_list"].Count;
		selfHeroList = new SKHero[selfSize];
		for (int i = 0; i < selfSize; i++)
		{
			selfHeroList[i] = SKHero.Create(scriptType, selfData["hero_list"][i], selfAYList, true);
		}
		
		// op data
		JsonData opData = jsonData["op_list"];
		
		// op ay
		if (opData.Contains("ay_list"))
			opAYList = GetTreasureAYArr(opData["ay_list"]);
		
		// op hero list
		int opSize = opData["hero_list"].Count;
		opHeroList = new SKHero[opSize];
		for (int i = 0; i < opSize; i++)
		{
			opHeroList[i] = SKHero.Create(scriptType, opData["hero_list"][i], opAYList, false);
		}
		
		hasFight = false;
		
		SetState(STATE_LOADING);
	}
	
	/// <summary>
	/// Releases every hero in both lists and drops the shared references. Calling SetState with
	/// STATE_LOADING matches no entry case, so no action plays.
	/// </summary>
	public virtual void Release()
	{
		jsonData = null;
		
		battleTime = null;
		
		selfHero = null;
		opHero = null;
		
		for (int i = 0; i < selfHeroList.Length; i++)
		{
			selfHeroList[i].Release();
		}
		
		for (int i = 0; i < opHeroList.Length; i++)
		{
			opHeroList[i].Release();
		}
		
		random = null;
		
		SetState(STATE_LOADING);
	}
	
	public KUtil.KRandom GetRandom()
	{
		SKUtils.DebugLog("seed==="+random.GetSeed());
		
		return random;
	}
	
	/// <summary>
	/// random must exist before SetLeftHero and SetRightHero run. The heroes are linked as
	/// opponents before the time scale is taken from their actionTime values.
	/// </summary>
	public virtual void StartBattle()
	{
		SKUtils.DebugLog("===================StartBattle=====================");
		
		random = new KUtil.KRandom(seed);
		
		winner = 0;
		
		selfCurHeroId = 0;
		opCurHeroId = 0;
		
		SetLeftHero();
		SetRightHero();
		
		selfHero.SetOpHero(opHero);
		opHero.SetOpHero(selfHero);
		
		battleTime.ResetTime();
		battleTime.SetTimeScale(selfHero.actionTime, opHero.actionTime);
		
		SetWLHD(false);
		
		SetState(STATE_INIT);
		
		roundCount = 0;
		roundMax = KGameData.sJsObjData_GameStaticValues["BATTLE_ROUND_MAX"].toInt();
	}
	
	/// <summary>
	/// Resets the script, hasFight, every hero and the frame count, then runs StartBattle again
	/// with the same seed, so the battle replays.
	/// </summary>
	public virtual void RestartBattle()
	{
		if (battleScript != null)
			battleScript.Reset();
		
		hasFight = false;
		
		for (int i = 0; i < selfHeroList.Length; i++)
		{
			selfHeroList[i].Reset();
		}
		
		for (int i = 0; i < opHeroList.Length; i++)
		{
			opHeroList[i].Reset();
		}
		
		battleTime.ResetFrameCount();
		
		StartBattle();
	}
	
	public virtual void BattleEnd(){}
	
	public virtual void SetLeftHero(){ selfHero = selfHeroList[selfCurHeroId];}
	public virtual void SetRightHero(){ opHero = opHeroList[opCurHeroId]; }
	
	/// <summary>
	/// A bout's loser is the self hero if it is dead, otherwise the op hero, and winner is set to
	/// match. Returns true when the loser was the last in its list. Example: with 3 self heroes,
	/// selfCurHeroId 2 and the self hero dead, winner becomes WINNER_OP and the method returns
	/// true.
	/// </summary>
	public bool IsRoundEnd()
	{
		if (selfHero.IsDead())
		{
			winner = WINNER_OP;
			
			if (selfCurHeroId >= selfHeroList.Length - 1)
				return true;
		}
		else
		{
			winner = WINNER_SELF;
			
			if (opCurHeroId >= opHeroList.Length - 1)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Moves only the losing side to its next hero, then relinks the opponents and resets the clock
	/// for the new bout. It is reached only after IsRoundEnd returned false, so the new index stays
	/// inside the list.
	/// </summary>
	public virtual bool StartNextRound()
	{
		if(selfHero.IsDead())
		{
			selfCurHeroId++;
			SetLeftHero();
		}
		else
		{
			opCurHeroId++;
			SetRightHero();
		}
		
		selfHero.SetOpHero(opHero);
		opHero.SetOpHero(selfHero);
		
		battleTime.ResetTime();
		battleTime.SetTimeScale(selfHero.actionTime, opHero.actionTime);
		
		SetWLHD(false);
		
		return true;
	}
	
	public bool IsEnd()
	{
		return state == STATE_END;
	}
	
	
	// Battle State //
	public virtual void SetState(int state)
	{
		this.state = state;
		step = 0;
		
		switch (this.state)
		{
			case STATE_OPENING:
			{
				// On the first opening winner is 0, so both heroes play action 100; on later
				// openings the side that won the last bout skips it.
				if (winner != WINNER_SELF)
					selfHero.PlayAction(100, (Dictionary<SKHero.RS_TYPE, int>)null);
				
				if (winner != WINNER_OP)
					opHero.PlayAction(100, (Dictionary<SKHero.RS_TYPE, int>)null);
				
				break;
			}
			case STATE_START:
			{
				selfHero.StartBattle();
				opHero.StartBattle();
				
				break;
			}
			case STATE_MAIN:
			{
				this.ResumeTime();
				SKUtils.DebugLog("@@@@@@@ startFrameCount="+this.GetFrameCount());
				
				break;
			}
			case STATE_NEXT:
			{
				// Decides on entry whether the battle ends or whether the surviving winner is
				// prepared for the next opponent.
				if (IsRoundEnd())
				{
					if (winner == WINNER_SELF)
						selfHero.PlayAction(11);
					else
						opHero.PlayAction(11);
					
					SetState(STATE_END);
				}
				else
				{
					if (winner == WINNER_SELF)
					{
						selfHero.ResetState();
						if (selfHero.isRun)
							selfHero.PlayAction(112);
					}
					else
					{
						opHero.ResetState();
						if (opHero.isRun)
							opHero.PlayAction(112);
					}
				}
				
				break;
			}
			case STATE_END:
			{
				BattleEnd();
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Polled once per frame; each case waits for its condition and then calls SetState to move on.
	/// </summary>
	public virtual void UpdateLogic()
	{
		switch (state)
		{
			case STATE_INIT:
			{
				SetState(STATE_OPENING);
				
				break;
			}
			case STATE_OPENING:
			{
				if (!selfHero.IsPlayAction() && !opHero.IsPlayAction())
				{
					if (!hasFight)
					{
						hasFight = true;
						SetState(STATE_FIGHT);
					}
					else
						SetState(STATE_START);
				}
				
				break;
			}
			case STATE_START:
			{
				// The self hero's start sequence runs to completion before the op hero's starts;
				// STATE_MAIN begins only when both have finished.
				if (step == 0)
				{
					selfHero.UpdateFrame();
					if (selfHero.IsEnd())
						step++;
				}
				else
				{
					opHero.UpdateFrame();
					
					if (opHero.IsEnd())
						SetState(STATE_MAIN);
				}
				
				break;
			}
			case STATE_MAIN:
			{
				if (!battleTime.pause)
				{
					selfHero.UpdateTime(battleTime.deltaTime);
					opHero.UpdateTime(battleTime.deltaTime);
					
					// When both heroes are ready, the one that has passed its actionTime by more
					// goes first, and a tie goes to self. Example: self 120-100=20 and op
					// 130-120=10, so the self hero acts.
					if (selfHero.CanAction() && opHero.CanAction())
					{
						int selfSubTime = selfHero.curTime - selfHero.actionTime;
						int opSubTime = opHero.curTime - opHero.actionTime;
						
						if (selfSubTime >= opSubTime)
							selfHero.StartAction();
						else
							opHero.StartAction();
					}
					else if (selfHero.CanAction())
						selfHero.StartAction();
					else if (opHero.CanAction())
						opHero.StartAction();
				}
				
				// Hero frames keep running while the clock is paused, so animations still finish.
				selfHero.UpdateFrame();
				opHero.UpdateFrame();
				
				break;
			}
			case STATE_NEXT:
			{
				// Waits until neither hero is playing an action, then swaps in the next hero and
				// returns to STATE_OPENING.
				if (step == 0)
				{
					if (!selfHero.IsPlayAction() && !opHero.IsPlayAction())
						step++;
				}
				else if (StartNextRound())
					SetState(STATE_OPENING);
				
				break;
			}
			case STATE_END:
			{
				break;
			}
		}
	}
	
	public virtual void UpdateFrame()
	{
		UpdateLogic();
		
		selfHero.heroObj.UpdateFrame();
		opHero.heroObj.UpdateFrame();
		
		UpdateTime();
		
		CheckRoundOut();
	}
	
	/// <summary>
	/// Enters STATE_KO; this class's UpdateLogic has no case for it, so the work for that state is
	/// left to an override.
	/// </summary>
	public void BattleNextRound()
	{
		SetState(STATE_KO);
	}
	
	/// <summary>
	/// True only when the op side is on its last hero and that hero is dead.
	/// </summary>
	public bool IsSelfWin()
	{
		if (opCurHeroId == (opHeroList.Length - 1) && opHero.IsDead())
			return true;
		
		return false;
	}
	
	public void SetWLHD(bool isExist)
	{
		isExistWLHD = isExist;
	}
	
	public bool IsExistWLHD()
	{
		return isExistWLHD;
	}
	
	/// <summary>
	/// Picks a winner when the round cap is hit. Each side's count of remaining heroes includes the
	/// current one. Example: self list 3 at index 1 gives 2, op list 3 at index 2 gives 1, so self
	/// wins. On equal counts, whole-number HP percentages are compared, and an equal percentage
	/// goes to OP.
	/// </summary>
	public void GenCurWinner()
	{
		int selfSubVal = selfHeroList.Length - selfCurHeroId;
		int opSubVal = opHeroList.Length - opCurHeroId;
		
		if (selfSubVal > opSubVal)
			winner = WINNER_SELF;
		else if (selfSubVal == opSubVal)
		{
			if (((100 * selfHero.hp) / selfHero.hpMax) > ((100 * opHero.hp) / opHero.hpMax))
				winner = WINNER_SELF;
			else
				winner = WINNER_OP;
		}
		else
			winner = WINNER_OP;
	}
	
	public void AddRoundCount()
	{
		roundCount++;
	}
	
	public void CheckRoundOut()
	{
		// Only fires while the battle is not already over and the clock is running.
		if (state != STATE_END && !battleTime.pause && roundCount >= roundMax)
		{
			GenCurWinner();
			SetState(STATE_END);
		}
	}
	
	/// <summary>
	/// Returns -1 when there is no action data; otherwise returns the entry for the current frame.
	/// </summary>
	public int GetActionID()
	{
		if (actionData == null)
			return -1;
		
		return actionData.GetData(battleTime.frameCount);
	}
	
	public bool ContainActionData()
	{
		if (actionData == null)
			return false;
		
		return actionData.ContainData(battleTime.frameCount);
	}
	
	public bool IsBattleNPC()
	{
		return SKBattleDataManager.IsBattleWithQTE();
	}
	
	// Battle Time //
	public int GetCurTime()
	{
		return battleTime.curTime;
	}
	
	public int GetFrameCount()
	{
		return battleTime.frameCount;
	}
	
	public void UpdateTime()
	{
		// The battle clock advances only in STATE_MAIN.
		if (state == STATE_MAIN)
			battleTime.UpdateTime();
	}
	
	public void UpdateTimeServer()
	{
	}
	
	public void PauseTime()
	{
		battleTime.Pause();
	}
	
	public void ResumeTime()
	{
		battleTime.Resume();
	}
	
	/// <summary>
	/// Builds one entry per JSON element, cast from Treasure.Create to TreasureAY.
	/// </summary>
	public TreasureAY[] GetTreasureAYArr(JsonData json)
	{
		TreasureAY[] ayArr = new TreasureAY[json.Count];
		for (int i = 0; i < ayArr.Length; i++)
		{
			ayArr[i] = (TreasureAY)Treasure.Create(json[i]);
		}
		
		return ayArr;
	}
}
