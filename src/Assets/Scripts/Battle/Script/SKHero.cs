/*
 * battleMain advances each hero with UpdateTime, and once CanAction holds it calls StartAction,
 * which queues Steps: damage over time, then either the anger strike or the pet, pre-attack skill,
 * attack, follow-up and the opponent's defence. Each Step's results are rolled with
 * battleMain.random when queued, except the anger-strike attack, which is rolled when it plays.
 * UpdateFrame plays one Step at a time, only while neither hero's SKHeroObj is busy, and the turn
 * hero's queue goes first. When both queues are empty, EndTurn handles deaths (relive or dead
 * action) or resumes battle time. A hero freely mutates opHero's buffs and step queue, so both
 * heroes must be linked with SetOpHero.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

// A hero in battle: the SKHeroData of battle_data plus HP/SP/anger, skills, buffs, pet and AoYi,
// and its turn (the actions that SKHeroObj plays, with their results in a RS_TYPE dictionary).
public class SKHero : SKHeroData
{
	/// <summary>
	/// Keys of the result dictionary handed to SKHeroObj with each action. Flag entries such as
	/// IS_EVADE are set to 1.
	/// </summary>
	public enum RS_TYPE
	{
		DAMAGE = 0,
		HP_UP,
		HP_DOWN,
		SP_UP,
		SP_DOWN,
		SP_DAMAGE,
		AY_HP_UP,
		AY_SP_UP,
		IS_CRITICAL,
		IS_BLOCK,
		IS_EVADE,
		BUFF_ID,
		QTE_AY_ID,
		OP_PET_BLOCK,
		OP_SKILL_CYS,
		SKILL_BZ_BACK,
		WLHD_SELF,
	}

	public class HeroState
	{
		public int state = ACTION_NONE;	// action being played
		public bool isPlaying;
	}

	/// <summary>
	/// One queued action. When isQTEAttack is set, rs is replaced at play time. When isRelive is
	/// set, the step still plays even though a hero is dead.
	/// </summary>
	class Step
	{
		public int actionId;
		public Dictionary<RS_TYPE, int> rs;
		public bool isQTEAttack;
		public bool isRelive;
		public Step(int actionId, Dictionary<RS_TYPE, int> rs) { this.actionId = actionId; this.rs = rs; }
	}

	public const int ACTION_NONE = -1;
	public const int ACTION_IDLE = 0;
	public const int ACTION_ATTACK = 3;
	public const int ACTION_DEAD = 9;
	public const int ACTION_WIN = 11;
	public const int ACTION_QTE = 13;
	public const int ACTION_HURT_SELF = 14;
	public const int ACTION_RUN_BACK = 100;
	public const int ACTION_RUN = 110;
	public const int ACTION_RUN_BACK_NEXT = 112;
	public const int ACTION_PET_RUN = 203;
	public const int ACTION_PET_BACK = 204;
	/// <summary>
	/// Skill actions are ACTION_SKILL plus the skill id, and pet actions are ACTION_PET plus an
	/// offset chosen in StepPet.
	/// </summary>
	public const int ACTION_SKILL = 1000;
	public const int ACTION_XIAN_ZHANG_SHU = 1015;
	public const int ACTION_RELIVE = 1029;
	public const int ACTION_PET = 3000;
	public const int ACTION_PET_FIGHT = 3012;
	public const int ACTION_PET_RELIVE = 3011;

	public const int ANGER_MAX = 100;
	public const int ANGER_ACTION = 10;
	// 1 battle second (SKGameDefine.TIME_SCALE_NUM) per action at speed 100
	public const int ACTION_TIME_BASE = SKGameDefine.TIME_SCALE_NUM * 100;
	// evade/crit/block chances are stat differences in per mille, capped
	public const int CHANCE_BASE = 1000;
	/// <summary>
	/// Chances are drawn out of 1000 and capped at 500, so evade, crit and block never exceed 50%.
	/// </summary>
	public const int CHANCE_MAX = 500;
	/// <summary>
	/// Percent multipliers: a crit deals 150%, a blocked hit 50%, and an anger strike without an
	/// AoYi 150%.
	/// </summary>
	public const int CRIT_DAMAGE = 150;
	public const int BLOCK_DAMAGE = 50;
	public const int QTE_DAMAGE = 150;
	/// <summary>
	/// Damage is scaled by 1000 / (1000 + defence - brk). For example, an effective defence of 250
	/// leaves 80%.
	/// </summary>
	public const int DEFENCE_SCALE = 1000;

	public int scriptType;
	public bool isSelf;

	public SKBattleMain battleMain;
	public SKHeroObj heroObj;
	public SKHeroUI heroUI;
	public SKHero opHero;

	public SKSkill[] baseSkillArr;
	public SKPet pet;
	public TreasureAY[] ayList;
	public Dictionary<int, SKBuff> buffList = new Dictionary<int, SKBuff>();

	/// <summary>
	/// curTime accumulates battle time, and the hero may act once it reaches actionTime.
	/// StartAction subtracts actionTime, so the surplus carries into the next wait.
	/// </summary>
	public int curTime;
	public int actionTime;
	/// <summary>
	/// Gains ANGER_ACTION each turn, clamped to 0..ANGER_MAX. At the maximum, the turn can become
	/// the anger strike.
	/// </summary>
	public int anger;
	public bool isRun;
	public HeroState state = new HeroState();

	/// <summary>
	/// Taken from hpMax and spMax at construction, so Reset restores full HP and SP.
	/// </summary>
	int mHpInit;
	int mSpInit;
	bool mIsTurn;
	/// <summary>
	/// Set while a dead action plays. UpdateFrame then waits for it to end and asks battleMain for
	/// the next round.
	/// </summary>
	bool mWaitDead;
	bool mPetRelived;
	/// <summary>
	/// Extra attack percent from SkillYiXingHuanYing. The next CalcAttack adds it and clears it.
	/// </summary>
	int mNextAttackUp;
	int mQTEFrame;
	/// <summary>
	/// -1 means no AoYi. -2 means an anger strike is queued and its AoYi is not yet picked.
	/// GetSpawnAYTreaID resolves -2 once.
	/// </summary>
	int mQTEAYID = -1;
	/// <summary>
	/// Index 0 holds the ids of this hero's buffs and index 1 the opponent's, to be removed by
	/// AYWaterRunRemove.
	/// </summary>
	List<int>[] mWaterRemove;
	Queue<Step> mStepQueue = new Queue<Step>();
	/// <summary>
	/// -1 matches no real value, so the first UpdateUI pushes every bar.
	/// </summary>
	int mUIHp = -1;
	int mUISp = -1;
	int mUIAnger = -1;

	public SKHero(JsonData jsonData) : base(jsonData)
	{
		mHpInit = hpMax;
		mSpInit = spMax;
	}

	/// <summary>
	/// Skills and pet must exist before UpdateActionTime and before any turn reads them.
	/// </summary>
	public static SKHero Create(int scriptType, JsonData jsonData, TreasureAY[] ayList, bool isSelf)
	{
		SKHero hero = new SKHero(jsonData);
		hero.scriptType = scriptType;
		hero.ayList = ayList;
		hero.isSelf = isSelf;
		hero.InitSkill();
		hero.InitPet();
		hero.UpdateActionTime();
		return hero;
	}

	public void InitSkill()
	{
		if (skill == null)
		{
			return;
		}
		List<SKSkill> list = new List<SKSkill>();
		// Each group's first number is the skill id (groups with a negative id are skipped), and
		// its optional second number is passed on, 0 when absent.
		int[][] arr = SKUtils.ExplodeEx(";", ",", skill);
		for (int i = 0; i < arr.Length; i++)
		{
			if (arr[i][0] < 0)
			{
				continue;
			}
			list.Add(SKSkill.CreateSkill(arr[i][0], arr[i].Length > 1 ? arr[i][1] : 0, null));
		}
		baseSkillArr = list.ToArray();
	}

	public void InitPet()
	{
		// A pet_id of -1 means no pet.
		if (pet_id != -1)
		{
			pet = new SKPet(pet_id, pet_level, pet_skill);
		}
	}

	public void InitManager(SKBattleMain battleMain, SKHeroObj heroObj, SKHeroUI heroUI)
	{
		this.battleMain = battleMain;
		this.heroObj = heroObj;
		this.heroUI = heroUI;
		if (heroObj != null)
		{
			heroObj.hero = this;
		}

		if (heroUI != null)
		{
			heroUI.InitPlayerInfo(char_name, char_level, hero_id);
			heroUI.InitPlayerData(hero_name, hero_level, att_min, att_max, speed, pierce, block, hit, evade, brk, defence, crit, tough);
			heroUI.InitHeroName(hero_name_base);
			heroUI.InitSkill(baseSkillArr);
			heroUI.InitPet(pet);
			// Clearing the cache makes UpdateUI push HP, SP and anger to the new HUD.
			mUIHp = mUISp = mUIAnger = -1;
			UpdateUI();
		}
	}

	public void SetOpHero(SKHero opHero)
	{
		this.opHero = opHero;
	}

	public void ReleaseHeroObj()
	{
		if (heroObj != null)
		{
			heroObj.Release();
			heroObj = null;
		}
	}

	public void Release()
	{
		ReleaseHeroObj();
		heroUI = null;
		battleMain = null;
		opHero = null;
		mStepQueue.Clear();
		buffList.Clear();
	}

	// replay from the start
	public void Reset()
	{
		hp = mHpInit;
		sp = mSpInit;
		anger = 0;
		isRun = false;
		mPetRelived = false;
		buffList.Clear();
		if (baseSkillArr != null)
		{
			for (int i = 0; i < baseSkillArr.Length; i++)
			{
				baseSkillArr[i].Reset();
			}
		}
		if (pet != null && pet.skillArr != null)
		{
			for (int i = 0; i < pet.skillArr.Length; i++)
			{
				pet.skillArr[i].Reset();
			}
		}
		ResetState();
	}

	// between two rounds: the winner keeps HP, SP and anger
	public void ResetState()
	{
		curTime = 0;
		mIsTurn = false;
		mWaitDead = false;
		mNextAttackUp = 0;
		mQTEAYID = -1;
		mWaterRemove = null;
		mStepQueue.Clear();
		// The keys are copied because RemoveBuff changes the dictionary. RemoveBuff also clears
		// the buff effects on heroObj.
		List<int> ids = new List<int>(buffList.Keys);
		for (int i = 0; i < ids.Count; i++)
		{
			RemoveBuff(ids[i]);
		}
		state.state = ACTION_NONE;
		state.isPlaying = false;
		// With the buffs gone, the action time falls back to the plain speed value.
		UpdateActionTime();
	}

	/////////////////// state ///////////////////
	public bool IsDead()
	{
		return hp <= 0;
	}

	public bool IsPlayAction()
	{
		return state.isPlaying;
	}

	public bool CanAction()
	{
		// A hero acts only when alive, idle, with nothing queued and with its wait time filled.
		return !IsDead() && !IsPlayAction() && mStepQueue.Count == 0 && curTime >= actionTime;
	}

	public bool IsEnd()
	{
		return !IsPlayAction() && mStepQueue.Count == 0;
	}

	public int GetSkillCount()
	{
		return baseSkillArr == null ? 0 : baseSkillArr.Length;
	}

	/////////////////// actions ///////////////////
	public void PlayAction(int actionId)
	{
		PlayAction(actionId, new Dictionary<RS_TYPE, int>());
	}

	public void PlayAction(int actionId, Dictionary<RS_TYPE, int> dictRS)
	{
		// isRun marks a hero that has run forward to the opponent. StepAttack queues a run only
		// when neither hero is forward.
		if (actionId == ACTION_RUN)
		{
			isRun = true;
		}
		else if (actionId == ACTION_RUN_BACK || actionId == ACTION_RUN_BACK_NEXT)
		{
			isRun = false;
		}
		state.state = actionId;
		// Without heroObj, isPlaying is left as it was, so queued steps follow each other without
		// waiting.
		if (heroObj == null)
		{
			return;
		}
		// these leave SKHeroObj idle without calling StopAction
		state.isPlaying = !(actionId == ACTION_IDLE || actionId == ACTION_WIN || actionId == ACTION_XIAN_ZHANG_SHU);
		heroObj.PlayAction(actionId, dictRS);
	}

	// called by SKHeroObj when an action has finished
	public void StopAction()
	{
		state.isPlaying = false;
	}

	void AddStep(int actionId, Dictionary<RS_TYPE, int> rs)
	{
		mStepQueue.Enqueue(new Step(actionId, rs ?? new Dictionary<RS_TYPE, int>()));
	}

	void PlayNextStep()
	{
		// The step is peeked first. If either hero is dead and it is not a relive step, the whole
		// queue is dropped instead.
		Step step = mStepQueue.Peek();
		if (!step.isRelive && (IsDead() || (opHero != null && opHero.IsDead())))
		{
			mStepQueue.Clear();
			return;
		}
		mStepQueue.Dequeue();
		if (step.isQTEAttack)
		{
			// Rolled only now, after the QTE step has played, so GetSpawnAYTreaID can read the
			// AoYi chosen during it.
			step.rs = CalcAttack(null, true);
		}
		PlayAction(step.actionId, step.rs);
	}

	public void UpdateFrame()
	{
		UpdateUI();

		// While waiting on the dead action nothing else runs. Its end triggers the next round only
		// in the main battle state.
		if (mWaitDead)
		{
			if (!IsPlayAction())
			{
				mWaitDead = false;
				if (battleMain != null && battleMain.state == SKBattleMain.STATE_MAIN)
				{
					battleMain.BattleNextRound();
				}
			}
			return;
		}

		// Only one action plays at a time across both heroes.
		if (IsPlayAction() || (opHero != null && opHero.IsPlayAction()))
		{
			return;
		}

		if (mStepQueue.Count > 0)
		{
			// the hero whose turn it is plays its steps first, the other one reacts after
			if (!mIsTurn && opHero != null && opHero.mIsTurn && opHero.mStepQueue.Count > 0)
			{
				return;
			}
			PlayNextStep();
			return;
		}

		// The turn ends only once both queues are empty, so the opponent's defence steps have
		// played too.
		if (mIsTurn && (opHero == null || opHero.mStepQueue.Count == 0))
		{
			EndTurn();
		}
	}

	void EndTurn()
	{
		mIsTurn = false;
		// Both heroes are checked, opponent first. Either death, or a relive that queues a step
		// and keeps mIsTurn set, leaves battle time paused.
		bool opDead = CheckDead(opHero);
		bool selfDead = CheckDead(this);
		if (opDead || selfDead)
		{
			return;
		}
		battleMain.ResumeTime();
	}

	bool CheckDead(SKHero hero)
	{
		if (hero == null || !hero.IsDead())
		{
			return false;
		}
		if (hero.TryRelive())
		{
			mIsTurn = true;
			return true;
		}
		hero.mStepQueue.Clear();
		hero.PlayAction(ACTION_DEAD);
		hero.mWaitDead = true;
		// If the dead action did not start playing (no heroObj), UpdateFrame runs at once and
		// moves straight to the next round.
		if (!hero.IsPlayAction())
		{
			hero.UpdateFrame();
		}
		return true;
	}

	bool TryRelive()
	{
		// The NiePan skill is tried first. The pet relive works at most once until Reset clears
		// mPetRelived.
		SkillNiePan niePan = GetSkill(SKDefSkill.ASS_NP) as SkillNiePan;
		if (niePan != null && Roll(niePan.rate))
		{
			niePan.AddSpawnCount();
			AddReliveStep(ACTION_SKILL + niePan.id, niePan.GetHp(hpMax));
			return true;
		}
		if (!mPetRelived && pet != null && pet.skillPassive != null)
		{
			for (int i = 0; i < pet.skillPassive.Length; i++)
			{
				SKSkillPetPig pig = pet.skillPassive[i] as SKSkillPetPig;
				if (pig != null && Roll(pig.rate))
				{
					mPetRelived = true;
					AddReliveStep(ACTION_PET_RELIVE, pig.GetHp(hpMax));
					return true;
				}
			}
		}
		return false;
	}

	void AddReliveStep(int actionId, int hpUp)
	{
		// The healed amount is at least 1, so the revived hero is no longer dead when the step
		// plays.
		Step step = new Step(actionId, RS(RS_TYPE.HP_UP, Mathf.Max(1, hpUp)));
		step.isRelive = true;
		mStepQueue.Enqueue(step);
	}

	// opening skills (SKDefSkill.TYPE_START and lasting "other" skills)
	public void StartBattle()
	{
		if (baseSkillArr == null)
		{
			return;
		}
		for (int i = 0; i < baseSkillArr.Length; i++)
		{
			SKSkill skill = baseSkillArr[i];
			// Start skills plus "other" skills that carry a buff. Each is rolled once.
			bool isStart = skill.type == SKDefSkill.TYPE_START
				|| (skill.type == SKDefSkill.TYPE_OTHER && skill.GetBuffID() != -1);
			if (!isStart || !Roll(skill.rate))
			{
				continue;
			}
			Dictionary<RS_TYPE, int> rs = new Dictionary<RS_TYPE, int>();
			SKBuff buff = skill.CreateBuff();
			if (buff != null)
			{
				if (buff.isDebuff)
				{
					// Debuffs go on the opponent and their id is reported for the effect. Own
					// buffs are not reported.
					opHero.AddBuff(buff);
					rs[RS_TYPE.BUFF_ID] = buff.id;
				}
				else
				{
					AddBuff(buff);
				}
			}
			AddStep(ACTION_SKILL + skill.id, rs);
		}
	}

	public void UpdateTime(int deltaTime)
	{
		// Dead heroes gain no time and their buffs do not tick.
		if (IsDead())
		{
			return;
		}
		curTime += deltaTime;

		// Finished ids are collected and removed after the loop, since removing during foreach
		// would break the enumeration.
		List<int> finished = null;
		foreach (KeyValuePair<int, SKBuff> pair in buffList)
		{
			pair.Value.UpdateFrame(deltaTime);
			if (pair.Value.IsFinish())
			{
				if (finished == null) { finished = new List<int>(); }
				finished.Add(pair.Key);
			}
		}
		if (finished != null)
		{
			for (int i = 0; i < finished.Count; i++)
			{
				RemoveBuff(finished[i]);
			}
		}

		SkillNiePan niePan = GetSkill(SKDefSkill.ASS_NP) as SkillNiePan;
		if (niePan != null && battleMain != null)
		{
			niePan.UpdateRate(battleMain.GetCurTime());
		}
		UpdateActionTime();
	}

	public void UpdateActionTime()
	{
		// Example: speed 200 halves the base. A LiuShaShu speedRatio of 50 then makes it 1.5 times
		// longer, and a GuWu speed-up of 25 multiplies it by 100/125. The result is at least 1.
		int time = ACTION_TIME_BASE / Mathf.Max(1, speed);
		SKBuff buff;
		if (buffList.TryGetValue(SKDefBuff.EVDEVAN_SHA_SHU, out buff))
		{
			time = time * (100 + ((SKBuffLiuShaShu)buff).speedRatio) / 100;
		}
		if (buffList.TryGetValue(SKDefBuff.GU_WU, out buff))
		{
			time = time * 100 / (100 + ((SKBuffGuWu)buff).GetSpeedUpNum());
		}
		actionTime = Mathf.Max(1, time);
	}

	// the turn: damage over time, then the anger strike or pet, skills and attack
	public void StartAction()
	{
		mIsTurn = true;
		battleMain.PauseTime();
		battleMain.AddRoundCount();
		// Battle time stays paused until EndTurn resumes it.
		curTime = Mathf.Max(0, curTime - actionTime);
		AddAnger(ANGER_ACTION);

		SKBuff buff;
		if (buffList.TryGetValue(SKDefBuff.GU_WU, out buff))
		{
			((SKBuffGuWu)buff).SpeedUp();
		}

		// When damage over time kills, only the hurt step is queued, and EndTurn handles the
		// death.
		if (!StepDamageOverTime())
		{
			return;
		}

		// A pause buff skips the rest of the turn, but damage over time and anger have already
		// been applied.
		if (IsPauseBuff())
		{
			return;
		}
		if (buffList.TryGetValue(SKDefBuff.PI_LAO, out buff))
		{
			SKBuffPiLao piLao = (SKBuffPiLao)buff;
			bool skip = piLao.SkipRound();
			if (piLao.IsStop())
			{
				RemoveBuff(SKDefBuff.PI_LAO);
			}
			if (skip)
			{
				return;
			}
		}

		// The anger strike replaces the pet, skill and attack steps for this turn.
		if (anger >= ANGER_MAX && IsAngerTrigger())
		{
			StepQTE();
			return;
		}

		StepPet();
		StepActionBefore();
		StepAttack();
	}

	// false when the hero dies of it
	bool StepDamageOverTime()
	{
		int damage = 0;
		int spDown = 0;
		foreach (KeyValuePair<int, SKBuff> pair in buffList)
		{
			SKBuff buff = pair.Value;
			if (buff is SKBuffDianRan) { damage += ((SKBuffDianRan)buff).GetDamage(hp); }
			else if (buff is SKBuffDu) { damage += ((SKBuffDu)buff).GetDamage(hp); }
			else if (buff is SKBuffZuZhouZhiShang) { damage += ((SKBuffZuZhouZhiShang)buff).GetDamagePlus(); }
			else if (buff is SKBuffQiXinJianZhen) { damage += ((SKBuffQiXinJianZhen)buff).GetHpDwon(hp); }
			else if (buff is SKBuffWuLeiHongDing) { damage += hp * ((SKBuffWuLeiHongDing)buff).damage / 100; }
			else if (buff is SKBuffGuDuShu)
			{
				damage += ((SKBuffGuDuShu)buff).GetHpDown(hpMax);
				spDown += ((SKBuffGuDuShu)buff).GetSpDown(spMax);
			}
		}
		if (damage <= 0 && spDown <= 0)
		{
			return true;
		}
		Dictionary<RS_TYPE, int> rs = new Dictionary<RS_TYPE, int>();
		if (damage > 0) { rs[RS_TYPE.HP_DOWN] = damage; }
		// SP loss is capped at the current SP. HP damage is not capped here.
		if (spDown > 0) { rs[RS_TYPE.SP_DOWN] = Mathf.Min(spDown, sp); }
		AddStep(ACTION_HURT_SELF, rs);
		// Returns false when the damage reaches or exceeds the current HP.
		return hp > damage;
	}

	bool IsPauseBuff()
	{
		foreach (KeyValuePair<int, SKBuff> pair in buffList)
		{
			if (pair.Value.pauseBuff)
			{
				return true;
			}
		}
		return false;
	}

	bool IsSealed()
	{
		return buffList.ContainsKey(SKDefBuff.FENG_ZHOU_SHU);
	}

	bool IsAngerTrigger()
	{
		// The anger strike is automatic for the opponent and outside NPC battles. Otherwise, a
		// replay follows the recorded action data and a live battle waits for the anger button.
		if (!isSelf || !battleMain.IsBattleNPC())
		{
			return true;
		}
		if (SKBattleDataManager.sIsReplay())
		{
			return battleMain.ContainActionData();
		}
		return heroUI != null && heroUI.GetAngerBtnOnClick();
	}

	void StepQTE()
	{
		anger = 0;
		mQTEFrame = battleMain.GetFrameCount();
		mQTEAYID = -2;
		AddStep(ACTION_QTE, null);
		// Queued with empty results. PlayNextStep fills them when this step plays.
		Step attack = new Step(ACTION_ATTACK, null);
		attack.isQTEAttack = true;
		mStepQueue.Enqueue(attack);
	}

	// the AoYi picked during the anger close-up (the player's tap is kept in the action data)
	public int GetSpawnAYTreaID()
	{
		if (mQTEAYID != -2)
		{
			return mQTEAYID;
		}
		mQTEAYID = -1;
		if (ayList == null || ayList.Length == 0)
		{
			return mQTEAYID;
		}
		int index;
		// In NPC battles this hero's index comes from the action data at the QTE frame, otherwise
		// from the battle random. An out-of-range index leaves -1, which gives plain 150% damage.
		if (isSelf && battleMain.IsBattleNPC())
		{
			index = battleMain.actionData.GetData(mQTEFrame);
		}
		else
		{
			index = battleMain.random.GetRand(ayList.Length);
		}
		if (index >= 0 && index < ayList.Length)
		{
			mQTEAYID = ayList[index].id;
		}
		return mQTEAYID;
	}

	TreasureAY GetAY(int trea_id)
	{
		if (ayList == null)
		{
			return null;
		}
		for (int i = 0; i < ayList.Length; i++)
		{
			if (ayList[i].id == trea_id)
			{
				return ayList[i];
			}
		}
		return null;
	}

	public void AYWaterRunRemove()
	{
		if (mWaterRemove == null)
		{
			return;
		}
		// Runs the removal chosen by the water AoYi in CalcAttack, once, then clears it.
		for (int i = 0; i < mWaterRemove[0].Count; i++)
		{
			RemoveBuff(mWaterRemove[0][i]);
		}
		for (int i = 0; i < mWaterRemove[1].Count; i++)
		{
			opHero.RemoveBuff(mWaterRemove[1][i]);
		}
		mWaterRemove = null;
	}

	void StepPet()
	{
		if (pet == null || IsSealed())
		{
			return;
		}
		SKSkillPet[] arr = pet.GetActiveSkill();
		if (arr == null)
		{
			return;
		}
		for (int i = 0; i < arr.Length; i++)
		{
			SKSkillPet skill = arr[i];
			if (!CanTrigger(skill) || !Roll(skill.rate))
			{
				continue;
			}
			Dictionary<RS_TYPE, int> rs = new Dictionary<RS_TYPE, int>();
			// Skill ids from 60 up map to ACTION_PET_FIGHT. Lower ids map to ACTION_PET plus id %
			// 12, so id 26 gives 3002.
			int actionId = ACTION_PET + (skill.id >= 60 ? ACTION_PET_FIGHT - ACTION_PET : skill.id % 12);
			if (skill is SKSkillPetRabbit)
			{
				rs[RS_TYPE.HP_UP] = ((SKSkillPetRabbit)skill).GetHealthUp(hpMax);
			}
			else if (skill is SKSkillPetMonkey)
			{
				rs[RS_TYPE.SP_UP] = ((SKSkillPetMonkey)skill).GetSpUp(spMax);
			}
			else if (skill is SKSkillPetSheep)
			{
				RemoveDebuff();
			}
			else
			{
				int attUp = skill is IAttackUpRate ? ((IAttackUpRate)skill).GetAttUpRate() : 0;
				// An attPlus below 100 counts as 100.
				int damage = CalcDamage(GetAttack() * Mathf.Max(skill.attPlus, 100) / 100, attUp);
				rs[RS_TYPE.DAMAGE] = damage;
				if (skill is SKSkillPetMouse)
				{
					rs[RS_TYPE.HP_UP] = ((SKSkillPetMouse)skill).GetRecover(damage);
				}
				SKBuff buff = skill.CreateBuff();
				if (buff != null)
				{
					opHero.AddBuff(buff);
					rs[RS_TYPE.BUFF_ID] = buff.id;
				}
			}
			// The pet runs forward and back only for damaging skills that need a run.
			bool run = skill.NeedRun() && rs.ContainsKey(RS_TYPE.DAMAGE);
			if (run) { AddStep(ACTION_PET_RUN, null); }
			AddStep(actionId, rs);
			if (run) { AddStep(ACTION_PET_BACK, null); }
			// At most one pet skill fires per turn: the first in order to pass its check and roll.
			return;
		}
	}

	// SKDefSkill.TYPE_ACTION_BEFORE: buffs and cures before attacking
	void StepActionBefore()
	{
		SKSkill skill = PickSkill(SKDefSkill.TYPE_ACTION_BEFORE);
		if (skill == null)
		{
			return;
		}
		Dictionary<RS_TYPE, int> rs = new Dictionary<RS_TYPE, int>();
		if (skill is SkillJingXinShu)
		{
			RemoveDebuff();
		}
		else if (skill is SkillYiXingHuanYing)
		{
			// Stored for the next CalcAttack rather than applied to this skill.
			mNextAttackUp += ((SkillYiXingHuanYing)skill).GetAttRate();
		}
		SKBuff buff = skill.CreateBuff();
		if (buff != null)
		{
			if (buff.isDebuff)
			{
				opHero.AddBuff(buff);
				rs[RS_TYPE.BUFF_ID] = buff.id;
			}
			else
			{
				AddBuff(buff);
				if (buff is SKBuffFuSu)
				{
					rs[RS_TYPE.HP_UP] = ((SKBuffFuSu)buff).GetHpUp(hpMax);
				}
			}
		}
		AddStep(ACTION_SKILL + skill.id, rs);
	}

	void StepAttack()
	{
		SKSkill skill = PickSkill(SKDefSkill.TYPE_ATTACK);
		if (!isRun && !opHero.isRun)
		{
			AddStep(ACTION_RUN, null);
		}
		Dictionary<RS_TYPE, int> rs = CalcAttack(skill, false);
		AddStep(skill == null ? ACTION_ATTACK : ACTION_SKILL + skill.id, rs);

		// The follow-up skill and the opponent's defence come only after a hit that was not
		// evaded. A pet block still counts as not evaded.
		if (!rs.ContainsKey(RS_TYPE.IS_EVADE))
		{
			SKSkill plus = PickSkill(SKDefSkill.TYPE_ATTACK_PLUS);
			if (plus != null)
			{
				// A follow-up with attPlus above 0 is a full extra attack. Otherwise it only
				// applies its buff.
				Dictionary<RS_TYPE, int> rsPlus = plus.attPlus > 0 ? CalcAttack(plus, false) : new Dictionary<RS_TYPE, int>();
				if (plus.attPlus <= 0)
				{
					AddSkillBuff(plus, rsPlus);
				}
				AddStep(ACTION_SKILL + plus.id, rsPlus);
			}
			opHero.StepDefence(this);
		}
	}

	// SKDefSkill.TYPE_DEFENCE_BEFORE / TYPE_DEFENCE: the hit hero answers after the attack
	void StepDefence(SKHero attacker)
	{
		// A defence-before skill takes priority, and at most one defence skill answers per attack.
		SKSkill skill = PickSkill(SKDefSkill.TYPE_DEFENCE_BEFORE);
		if (skill == null)
		{
			skill = PickSkill(SKDefSkill.TYPE_DEFENCE);
		}
		if (skill == null)
		{
			return;
		}
		Dictionary<RS_TYPE, int> rs;
		if (skill is SkillFanJi)
		{
			rs = CalcAttack(skill, false);
		}
		else
		{
			rs = new Dictionary<RS_TYPE, int>();
			if (skill is SkillGangLeiHuTi)
			{
				((SkillGangLeiHuTi)skill).SetAbsorbDamage(hpMax);
			}
			else if (skill is SkillHuiChunShu)
			{
				rs[RS_TYPE.HP_UP] = hpMax * ((SkillHuiChunShu)skill).healthUp / 100;
			}
			else if (skill is SkillJinZhongZhao)
			{
				((SkillJinZhongZhao)skill).AddSpawnCount();
			}
			AddSkillBuff(skill, rs);
		}
		AddStep(ACTION_SKILL + skill.id, rs);
	}

	void AddSkillBuff(SKSkill skill, Dictionary<RS_TYPE, int> rs)
	{
		SKBuff buff = skill.CreateBuff();
		if (buff == null)
		{
			return;
		}
		if (buff.isDebuff)
		{
			opHero.AddBuff(buff);
			rs[RS_TYPE.BUFF_ID] = buff.id;
		}
		else
		{
			AddBuff(buff);
		}
	}

	// one attack on the opponent (normal, skill or anger strike)
	Dictionary<RS_TYPE, int> CalcAttack(SKSkill skill, bool isQTE)
	{
		// Checked in order: the opponent's CYS skill, stat evade, then pet block. Any of them ends
		// the attack with no damage. The anger strike skips all three.
		Dictionary<RS_TYPE, int> rs = new Dictionary<RS_TYPE, int>();
		KUtil.KRandom random = battleMain.random;

		if (!isQTE)
		{
			SKSkill cys = opHero.GetSkill(SKDefSkill.DEF_CYS);
			if (cys != null && opHero.Roll(cys.rate))
			{
				rs[RS_TYPE.IS_EVADE] = 1;
				rs[RS_TYPE.OP_SKILL_CYS] = 1;
				return rs;
			}
			if (Chance(opHero.evade - hit))
			{
				rs[RS_TYPE.IS_EVADE] = 1;
				return rs;
			}
			if (opHero.TryPetBlock())
			{
				rs[RS_TYPE.OP_PET_BLOCK] = 1;
				return rs;
			}
		}

		int attUp = mNextAttackUp;
		mNextAttackUp = 0;
		if (skill is IAttackUpRate)
		{
			attUp += ((IAttackUpRate)skill).GetAttUpRate();
		}
		int damage = CalcDamage(GetAttack(), attUp);

		// Block is rolled only when the crit fails. Example: crit 300 with no bonus against tough
		// 100 gives 200 per mille, a 20% crit chance.
		if (Chance(crit + GetCritUp() - opHero.tough))
		{
			rs[RS_TYPE.IS_CRITICAL] = 1;
			damage = damage * CRIT_DAMAGE / 100;
		}
		else if (Chance(opHero.block - pierce))
		{
			rs[RS_TYPE.IS_BLOCK] = 1;
			damage = damage * BLOCK_DAMAGE / 100;
		}

		if (isQTE)
		{
			int ay_id = GetSpawnAYTreaID();
			rs[RS_TYPE.QTE_AY_ID] = ay_id;
			TreasureAY ay = GetAY(ay_id);
			if (ay == null)
			{
				damage = damage * QTE_DAMAGE / 100;
			}
			else
			{
				// An AoYi adds its damage percent on top of the crit or block result.
				damage = damage * (100 + ay.GetDamage()) / 100;
				SKBuff ayBuff = ay.CreateBuff();
				if (ayBuff != null)
				{
					opHero.AddBuff(ayBuff);
					rs[RS_TYPE.BUFF_ID] = ayBuff.id;
				}
				if (ay is TreasureAYWater)
				{
					mWaterRemove = ((TreasureAYWater)ay).GetRemoveListArr(buffList, opHero.buffList, random);
				}
				else if (ay is TreasureAYWood)
				{
					rs[RS_TYPE.AY_HP_UP] = ((TreasureAYWood)ay).GetDataUpNum(hpMax);
					rs[RS_TYPE.AY_SP_UP] = ((TreasureAYWood)ay).GetDataUpNum(spMax);
				}
			}
		}
		else if (skill is SkillWuShengFuTi)
		{
			damage += ((SkillWuShengFuTi)skill).GetDamagePlus(opHero.hpMax);
		}

		// Reported damage is at least 1, while the XueYinShu recovery below uses the value before
		// that floor.
		rs[RS_TYPE.DAMAGE] = Mathf.Max(1, damage);

		if (skill is SkillXueYinShu)
		{
			rs[RS_TYPE.HP_UP] = ((SkillXueYinShu)skill).GetRecover(damage);
		}
		else if (skill is SkillXuMoShu)
		{
			rs[RS_TYPE.SP_DAMAGE] = Mathf.Min(opHero.sp, ((SkillXuMoShu)skill).GetSPDown(opHero.spMax));
		}

		if (skill != null && !isQTE)
		{
			SKBuff buff = skill.CreateBuff();
			if (buff != null)
			{
				// The ATT_QKYJ buff goes on the attacker itself and is not reported.
				if (skill.id == SKDefSkill.ATT_QKYJ)
				{
					AddBuff(buff);
				}
				else
				{
					opHero.AddBuff(buff);
					rs[RS_TYPE.BUFF_ID] = buff.id;
				}
			}
		}
		return rs;
	}

	bool TryPetBlock()
	{
		if (pet == null || pet.skillPassive == null)
		{
			return false;
		}
		for (int i = 0; i < pet.skillPassive.Length; i++)
		{
			if (pet.skillPassive[i] is SKSkillPetHorse && Roll(pet.skillPassive[i].rate))
			{
				return true;
			}
		}
		return false;
	}

	int GetAttack()
	{
		// An att_max below att_min collapses the range to att_min.
		return battleMain.random.GetRand(att_min, Mathf.Max(att_min, att_max));
	}

	int CalcDamage(int attack, int attUp)
	{
		// Example: attack 200 with 20 percent up gives 240. With an effective defence of 200, 240
		// * 1000 / 1200 gives 200. The result is at least 1.
		int damage = attack * Mathf.Max(0, 100 + attUp + GetAttUpRate()) / 100;
		damage = damage * DEFENCE_SCALE / (DEFENCE_SCALE + Mathf.Max(0, opHero.defence - brk));
		return Mathf.Max(1, damage);
	}

	public int GetAttUpRate()
	{
		int rate = 0;
		SKBuff buff;
		if (buffList.TryGetValue(SKDefBuff.XUE_ZHI_KUANG_BAO, out buff))
		{
			rate += ((SKBuffXueZhiKuangBao)buff).GetAttUpRate(hp, hpMax);
		}
		if (buffList.TryGetValue(SKDefBuff.JIU, out buff))
		{
			rate -= ((SKBuffJiu)buff).GetAttDownRate();
		}
		if (buffList.TryGetValue(SKDefBuff.XU_RUO, out buff))
		{
			rate -= ((SKBuffXuRuo)buff).GetAttDownRate();
		}
		if (pet != null && pet.skillPassive != null)
		{
			for (int i = 0; i < pet.skillPassive.Length; i++)
			{
				if (pet.skillPassive[i] is IAttackUpRate)
				{
					rate += ((IAttackUpRate)pet.skillPassive[i]).GetAttUpRate();
				}
			}
		}
		return rate;
	}

	public int GetCritUp()
	{
		int up = 0;
		SKBuff buff;
		if (buffList.TryGetValue(SKDefBuff.LIE_YANG_SHU, out buff))
		{
			up += ((SKBuffLieYangShu)buff).GetCritUp();
		}
		if (buffList.TryGetValue(SKDefBuff.JIU, out buff))
		{
			up += ((SKBuffJiu)buff).GetCritUp();
		}
		return up;
	}

	/////////////////// skills ///////////////////
	public SKSkill GetSkill(int id)
	{
		if (baseSkillArr == null)
		{
			return null;
		}
		for (int i = 0; i < baseSkillArr.Length; i++)
		{
			if (baseSkillArr[i].id == id)
			{
				return baseSkillArr[i];
			}
		}
		return null;
	}

	SKSkill PickSkill(int type)
	{
		if (baseSkillArr == null || IsSealed())
		{
			return null;
		}
		for (int i = 0; i < baseSkillArr.Length; i++)
		{
			SKSkill skill = baseSkillArr[i];
			// Skills are tried in array order. The first to pass its roll is used and its SP cost
			// is paid.
			if (skill.type != type || !skill.CanPlay(sp) || !CanTrigger(skill))
			{
				continue;
			}
			if (Roll(skill.rate + GetRateUp()))
			{
				AddSp(-skill.sp);
				return skill;
			}
		}
		return null;
	}

	bool CanTrigger(SKSkill skill)
	{
		ICheckBuff check = skill as ICheckBuff;
		return check == null || check.CanTrigger(buffList, opHero.buffList);
	}

	int GetRateUp()
	{
		SKBuff buff;
		if (buffList.TryGetValue(SKDefBuff.QI_XING_JIAN_ZHEN, out buff))
		{
			return ((SKBuffQiXinJianZhen)buff).rateUp;
		}
		return 0;
	}

	bool Roll(int rate)
	{
		// Every roll uses battleMain.random, so the number and order of rolls decide every later
		// result.
		return battleMain.random.GetRand(100) < rate;
	}

	bool Chance(int perMille)
	{
		// Clamped to 0..CHANCE_MAX before drawing out of CHANCE_BASE. Negative differences never
		// trigger.
		int chance = Mathf.Clamp(perMille, 0, CHANCE_MAX);
		return battleMain.random.GetRand(CHANCE_BASE) < chance;
	}

	/////////////////// buffs ///////////////////
	public bool IsExistBuff(int buff_id)
	{
		return buffList.ContainsKey(buff_id);
	}

	public void AddBuff(SKBuff buff)
	{
		SKBuff kb;
		// An active XueZhiKuangBao shortens incoming debuffs. A buff with an existing id replaces
		// the old one.
		if (buff.isDebuff && buffList.TryGetValue(SKDefBuff.XUE_ZHI_KUANG_BAO, out kb))
		{
			buff.ReduceTime(((SKBuffXueZhiKuangBao)kb).GetDebuffDownRate());
		}
		buff.Reset();
		buffList[buff.id] = buff;
		UpdateActionTime();
	}

	public void RemoveBuff(int buff_id)
	{
		// An id that is not present is ignored, with no effect removal and no speed update.
		if (!buffList.Remove(buff_id))
		{
			return;
		}
		if (heroObj != null)
		{
			heroObj.RemoveFXBuff(buff_id);
		}
		UpdateActionTime();
	}

	void RemoveDebuff()
	{
		List<int> ids = new List<int>();
		foreach (KeyValuePair<int, SKBuff> pair in buffList)
		{
			if (pair.Value.isDebuff && pair.Value.canRemove)
			{
				ids.Add(pair.Key);
			}
		}
		for (int i = 0; i < ids.Count; i++)
		{
			RemoveBuff(ids[i]);
		}
	}

	/////////////////// results (called by SKHeroObj when a hit lands) ///////////////////
	// attacker side
	public int CheckDamage(int damage)
	{
		SKBuff buff;
		// With the SHI_XUE_ZHOU buff and its skill, the attacker heals by a share of the damage
		// dealt, which itself is returned unchanged.
		if (buffList.TryGetValue(SKDefBuff.SHI_XUE_ZHOU, out buff))
		{
			SkillShiXueZhou skill = (SkillShiXueZhou)GetSkill(SKDefSkill.SPE_SXZ);
			if (skill != null)
			{
				AddHp(skill.GetHP(damage));
			}
		}
		return damage;
	}

	// hit side
	public int ReducedDamage(RS_TYPE type, int damage)
	{
		if (type != RS_TYPE.DAMAGE)
		{
			return damage;
		}
		// Either shield buff absorbs the whole hit.
		if (IsExistBuff(SKDefBuff.JIN_ZHONG_ZHAO) || IsExistBuff(SKDefBuff.BA_GUA_DUN))
		{
			return 0;
		}
		SkillJingJiJia jjj = GetSkill(SKDefSkill.DEF_JJJ) as SkillJingJiJia;
		if (jjj != null)
		{
			damage = jjj.GetDamage(damage);
		}
		SKBuff buff;
		if (buffList.TryGetValue(SKDefBuff.BING_DONG, out buff))
		{
			damage += ((SKBuffBingDong)buff).GetDamage(damage);
		}
		if (buffList.TryGetValue(SKDefBuff.XIAN_ZHANG_SHU, out buff))
		{
			damage -= ((SKBuffXianZhangShu)buff).GetDamage(damage);
		}
		if (buffList.TryGetValue(SKDefBuff.GANG_LEI_HU_TI, out buff))
		{
			// GangLeiHuTi absorbs damage until used up, and is removed as soon as it is finished.
			damage = ((SKBuffGangLeiHuTi)buff).GetReducedDamage(damage);
			if (buff.IsFinish())
			{
				RemoveBuff(SKDefBuff.GANG_LEI_HU_TI);
			}
		}
		if (buffList.TryGetValue(SKDefBuff.QI_QING_ZHOU, out buff))
		{
			((SKBuffQiQingZhou)buff).AddDamage(damage);
		}
		// Other result types pass through unchanged, and damage is never negative.
		return Mathf.Max(0, damage);
	}

	// hit side: part of the damage goes back to the attacker
	public void CheckReturnDamage(int damage)
	{
		SKBuff buff;
		if (!buffList.TryGetValue(SKDefBuff.XIAN_ZHANG_SHU, out buff) || opHero == null)
		{
			return;
		}
		int back = ((SKBuffXianZhangShu)buff).GetReturnDamage(damage);
		if (back <= 0)
		{
			return;
		}
		opHero.AddHp(-back);
		if (opHero.heroObj != null)
		{
			SKBattleNumberManager.sCreateNumber(opHero.heroObj.defaultDirection, SKBattleNumberManager.TYPE.DAMAGE, -back, opHero.heroObj.transform.localPosition);
		}
	}

	public void AddHp(int value)
	{
		// HP, SP and anger are clamped, so they never go below 0 or above their maximum.
		hp = Mathf.Clamp(hp + value, 0, hpMax);
	}

	public void AddSp(int value)
	{
		sp = Mathf.Clamp(sp + value, 0, spMax);
	}

	public void AddAnger(int value)
	{
		anger = Mathf.Clamp(anger + value, 0, ANGER_MAX);
	}

	// pushes the values that changed to the HUD
	void UpdateUI()
	{
		if (heroUI == null)
		{
			return;
		}
		if (hp != mUIHp)
		{
			mUIHp = hp;
			heroUI.SetHp(hp, hpMax);
		}
		if (sp != mUISp)
		{
			mUISp = sp;
			heroUI.SetSp(sp, Mathf.Max(1, spMax));
		}
		if (anger != mUIAnger)
		{
			mUIAnger = anger;
			heroUI.SetAnger(anger, ANGER_MAX);
		}
		// The action bar is refreshed every call, and curTime past actionTime shows as full.
		heroUI.SetAction(Mathf.Min(curTime, actionTime), actionTime);
	}

	static Dictionary<RS_TYPE, int> RS(RS_TYPE type, int value)
	{
		Dictionary<RS_TYPE, int> rs = new Dictionary<RS_TYPE, int>();
		rs[type] = value;
		return rs;
	}
}
