/*
 * Drives one battle hero's on-screen side: it picks animation clips from the weapon type, runs a
 * per-frame state machine, and applies an action's results to this hero and its opponent.
 * PlayAction stores actionId and the result dictionary actionRS, starts animations and effects,
 * and picks a state. UpdateFrame then advances a timer and polls the animations until StopAction
 * returns to state 0 and notifies the owning SKHero. Animation and effect trigger tags all go
 * through CheckTrigger, which plays the opponent's reaction and feeds actionResponse to change HP
 * and SP. Effects that must be stopped later are kept in mFXDict: slot 0 for the running effect,
 * slot 1 for held skill effects and slot 2 for buffs.
 */
using UnityEngine;
using SmoothMoves;
using System.Collections.Generic;
using System;

public class SKHeroObj : SKHeroObjBase
{
	/// <summary>
	/// Speed in local units per second; RunTo divides the distance by it to get the move time.
	/// </summary>
	public float runSpeed = 1000.0f;
	public float jumpSpeed = 1200.0f;

	/// <summary>
	/// Multipliers for the x scale and for horizontal offsets: +1 keeps the sprite as authored, -1
	/// mirrors it.
	/// </summary>
	public const int DIRECTION_RIGHT = 1;
	public const int DIRECTION_LEFT = -1;

	public SKHero hero;

	//宠物
	public SKPetObj petObj;

	/// <summary>
	/// defaultDirection is fixed by InitPosition. localDirection follows FaceDirection and goes
	/// back to the default in ResetTransform.
	/// </summary>
	public int defaultDirection;
	public int localDirection;

	/// <summary>
	/// Three effect slots indexed 0, 1 and 2, each created lazily by AddFXDict. Reset allocates a
	/// new array, which drops the old dictionaries without stopping their effects.
	/// </summary>
	public Dictionary<int, SKFXBase>[] mFXDict;

	/// <summary>
	/// actionId and actionRS describe the action in progress until the next PlayAction.
	/// CheckTrigger, UpdateFrame and PlayFXSkill read them long after PlayAction returns.
	/// </summary>
	public int actionId;
	public string curAnim;
	public int lastAnimId;
	public Hero_Anim lastAnim;
	/// <summary>
	/// Result values keyed by type. For IS_EVADE, QTE_AY_ID and OP_PET_BLOCK only the key's
	/// presence is tested. IS_BLOCK is compared to 1 before it counts.
	/// </summary>
	public Dictionary<SKHero.RS_TYPE, int> actionRS;

	public Vector3 startPos;
	/// <summary>
	/// Target and per-second velocity set by RunTo and consumed by state 1 of UpdateFrame.
	/// </summary>
	public Vector3 destPos;
	public Vector3 moveDirection;
	/// <summary>
	/// Action timer: IsActionFinish is true once curTime reaches finishTime. UpdateFrame adds time
	/// only while the timer is unfinished.
	/// </summary>
	public float curTime;
	public float finishTime;
	/// <summary>
	/// state selects the UpdateFrame case. stateStep is a sub-step counter that SetState resets to
	/// 0 for states 120 and 200 and that StateNextStep increments.
	/// </summary>
	public int state;
	public int lastState;
	public int stateStep;

	/// <summary>
	/// isIdle becomes true only for the idle-like clips (IDLE, PI_LAO, YUN_XUAN, MA_BI, BING_DONG)
	/// and false for every other Hero_Anim. idleAnim remembers the last such clip, so PlayIdle
	/// returns a stunned or frozen hero to that loop instead of the plain stand.
	/// </summary>
	public bool isIdle;
	public Hero_Anim idleAnim;

	public AttackQueue attackQueue;
	public AttackAY attackAY;

	/// <summary>
	/// Reset runs before the trigger delegates are registered. The pet's bone animation is wired to
	/// this hero's UserTrigger, so pet trigger tags resolve against this hero's actionId and
	/// actionRS. A hero without a weapon (weapon_id -1) gets an AttackQueueNone.
	/// </summary>
	public SKHeroObj(SKHeroData heroData) : base(heroData)
	{
		if (heroData.pet_id != -1)
		{
			petObj = new SKPetObj(null, heroData.pet_id, true);
		}

		Reset();
		
		boneAnim.RegisterUserTriggerDelegate(UserTrigger);
		if (petObj != null)
		{
			petObj.boneAnim.RegisterUserTriggerDelegate(UserTrigger);
		}

		if (baseData.weapon_id == -1)
		{
			attackQueue = new AttackQueueNone(heroData.weapon_type, heroData.rare);
		}
		else
		{
			attackQueue = new AttackQueue(heroData.weapon_type, heroData.rare);
		}

		attackAY = new AttackAY();
	}

	public override void Load()
	{
		base.Load();
	}

	public override void Instance()
	{
		base.Instance();
	}

	/// <summary>
	/// The pet is released before this object. The effect dictionaries are only cleared, not
	/// stopped, before the base release runs.
	/// </summary>
	public override void Release()
	{
		if (petObj != null)
		{
			petObj.Release();
			petObj = null;
		}
		hero = null;
		if (mFXDict != null)
		{
			for (int i = 0; i < mFXDict.Length; i++)
			{
				if (null != mFXDict[i])
				{
					mFXDict[i].Clear();
				}
			}
			mFXDict = null;
		}
		base.Release();
	}
	
	/// <summary>
	/// Keeps the pet's visibility in step with the hero.
	/// </summary>
	public override void SetActive(bool active)
	{
		base.SetActive(active);
		if (petObj != null)
		{
			petObj.SetActive(active);
		}
	}
	
	//起始位置＋站位方向
	public void InitPosition(Vector3 pos, Vector3 scale, int direct)
	{
		// direct later multiplies the x scale in ResetTransform, so -1 mirrors the sprite.
		defaultDirection = direct;
		defaultPosition = pos;
		defaultScale = scale;
		ResetTransform();
	}
	
	/// <summary>
	/// State 0 has no per-frame work. The idle clip plays and the mesh is shown fully opaque with
	/// its shadow.
	/// </summary>
	public void Reset()
	{
		SetState(0);
		mFXDict = new Dictionary<int, SKFXBase>[3];
		PlayIdleDefault();
		SetShow(true, true);
	}
	
	/// <summary>
	/// Mirrors by the default direction. For example, defaultScale (1,1,1) with defaultDirection -1
	/// gives a local scale of (-1,1,1).
	/// </summary>
	public void ResetTransform()
	{
		localDirection = defaultDirection;
		transform.localPosition = defaultPosition;
		animTransform.localScale = new Vector3(defaultScale.x * defaultDirection, defaultScale.y, defaultScale.z);
	}
	
	/// <summary>
	/// Only the sign of x matters, and x == 0 counts as facing right. The right branch uses
	/// defaultScale unchanged, while the left branch negates its x.
	/// </summary>
	public void FaceDirection(Vector3 direction)
	{
		if (direction.x < 0)
		{
			localDirection = DIRECTION_LEFT;
			animTransform.localScale = new Vector3(defaultScale.x * -1, defaultScale.y, defaultScale.z);
		}
		else
		{
			localDirection = DIRECTION_RIGHT;
			animTransform.localScale = defaultScale;
		}
	}
	
	/// <summary>
	/// Stores the state and then runs the state's entry work. 121 waits 0.5 s. 120 also idles the
	/// opponent if its clip has ended and resets stateStep. 200 and 202 start a pet clip, so they
	/// need petObj. Every other value is only stored.
	/// </summary>
	public void SetState(int state)
	{
		this.state = state;
		
		if (state == 121)
			SetActionWait(0.5f);
		else if (state == 120)
		{
			if (!GetOpHeroObj().IsPlaying())
			{
				GetOpHeroObj().PlayIdle();
			}
			SetActionWait(0.5f);
			stateStep = 0;
		}
		else if (state == 200)
		{
			stateStep = 0;
			petObj.Play(Pet_Anim.ATTACK);
		}
		else if (state == 202)
			petObj.Play(Pet_Anim.SKILL);
	}
	
	public void StateNextStep()
	{
		stateStep++;
	}
	
	/// <summary>
	/// Reaches the opponent through hero.opHero, so hero must be set.
	/// </summary>
	public SKHeroObj GetOpHeroObj()
	{
		return hero.opHero.heroObj;
	}

	/// <summary>
	/// weapon_type 6 is the one Play maps to the "bow" clip set. An unarmed hero never counts.
	/// </summary>
	public bool IsWeaponBow()
	{
		return baseData.weapon_type == 6 && baseData.weapon_id != -1;
	}

	/// <summary>
	/// While the clip "attack_bow_4" is current, hits do not spawn the arrow effect (effect 5).
	/// </summary>
	public bool ShowBowArrow()
	{
		return IsWeaponBow() && curAnim != "attack_bow_4";
	}

	/// <summary>
	/// Variant selection uses a random id from RandRange(10, 100). The clip picker reduces it with
	/// a modulo.
	/// </summary>
	public void Play(Hero_Anim anim)
	{
		Play(anim, SKBattleDataManager.RandRange(10, 100));
	}

	/// <summary>
	/// Builds the clip name from the animation kind and the weapon. Weapon types 0–6 map to heavy,
	/// spear, sword, dual_sword, fan, fist and bow; no weapon or any other type gives "none".
	/// </summary>
	public void Play(Hero_Anim anim, int id)
	{
		isIdle = false;

		string fmtAnim = "stand";
		string weaponAnim = "none";
		if (baseData.weapon_id != -1)
		{
			if (baseData.weapon_type == 0)
			{
				weaponAnim = "heavy";
			}
			else if (baseData.weapon_type == 1)
			{
				weaponAnim = "spear";
			}
			else if (baseData.weapon_type == 2)
			{
				weaponAnim = "sword";
			}
			else if (baseData.weapon_type == 3)
			{
				weaponAnim = "dual_sword";
			}
			else if (baseData.weapon_type == 4)
			{
				weaponAnim = "fan";
			}
			else if (baseData.weapon_type == 5)
			{
				weaponAnim = "fist";
			}
			else if (baseData.weapon_type == 6)
			{
				weaponAnim = "bow";
			}
		}
		
		// Idle-like cases set isIdle and idleAnim so PlayIdle can repeat them later.
		switch (anim)
		{
		case Hero_Anim.IDLE:
			isIdle = true;
			idleAnim = anim;
			fmtAnim = "stand_" + weaponAnim;
			break;
		case Hero_Anim.PI_LAO:
			isIdle = true;
			idleAnim = anim;
			fmtAnim = "com_pilao";
			break;
		case Hero_Anim.YUN_XUAN:
			isIdle = true;
			idleAnim = anim;
			fmtAnim = "com_yunxuan";
			break;
		case Hero_Anim.MA_BI:
			isIdle = true;
			idleAnim = anim;
			fmtAnim = "com_mabi";
			break;
		case Hero_Anim.BING_DONG:
			isIdle = true;
			idleAnim = anim;
			fmtAnim = "com_frost";
			break;
		case Hero_Anim.STAND:
			fmtAnim = "stand_" + weaponAnim;
			break;
		case Hero_Anim.RUN:
			fmtAnim = "run_" + weaponAnim;
			break;
		case Hero_Anim.JUMP:
			fmtAnim = "jump_" + weaponAnim;
			break;
		case Hero_Anim.ATTACK:
			// Example: sword weapon, id 37, attackQueue.Count() 3 gives 37 % 3 = 1, so the clip is
			// "attack_sword_1".
			fmtAnim = "attack_" + weaponAnim + "_" + (id % attackQueue.Count());
			break;
		case Hero_Anim.BLOCK:
			fmtAnim = "block_" + weaponAnim;
			break;
		case Hero_Anim.EVADE:
			fmtAnim = "evade_" + weaponAnim;
			break;
		case Hero_Anim.HURT:
			fmtAnim = "hurt_" + id % 3;
			break;
		case Hero_Anim.SKILL:
			PlaySESkill();
			PlayFXEffect(3);
			fmtAnim = "skill_0";
			break;
		case Hero_Anim.SKILL_ATTACK:
			PlaySESkill();
			fmtAnim = "skill_1";
			break;
		case Hero_Anim.CAST:
			fmtAnim = "cast_" + id % 2;
			break;
		case Hero_Anim.DEAD:
			// id itself is reduced here, so lastAnimId stores the death variant 0 or 1.
			id = id % 2;
			fmtAnim = "dead_" + id;
			break;
		case Hero_Anim.RELIVE:
			SKTimeScale.StartActionDead();
			// Reads lastAnimId before the assignment below overwrites it. The revive variant
			// therefore depends on the previous clip's id, for example death variant 1 gives
			// "relive_1".
			fmtAnim = "relive_" + lastAnimId % 3;
			break;
		case Hero_Anim.WIN:
			// id % 1 is always 0, so the clip is always "win_0".
			fmtAnim = "win_" + id % 1;
			break;
		case Hero_Anim.NIAN_ZHOU:
			fmtAnim = "com_skill";
			break;
		}
		
		lastAnimId = id;
		lastAnim = anim;
		Play(fmtAnim);
	}
	
	public void PlayIdle()
	{
		Play(idleAnim);
	}
	
	public void SetIdleAnim(Hero_Anim anim)
	{
		idleAnim = anim;
	}
	
	public void PlayIdleDefault()
	{
		Play(Hero_Anim.IDLE);
	}

	public bool IsIdle()
	{
		return isIdle;
	}
	
	/// <summary>
	/// Plays a raw clip name. It does not touch isIdle, idleAnim or lastAnim.
	/// </summary>
	public void Play(string anim)
	{
		curAnim = anim;
		boneAnim.Play(anim);
	}
	
	public bool IsPlaying()
	{
		return boneAnim.isPlaying;
	}

	/// <summary>
	/// Returns to state 0 and hands control back to the owning SKHero.
	/// </summary>
	public void StopAction()
	{
		SetState(0);
		hero.StopAction();
	}
	
	/// <summary>
	/// Entry point for one action. It stores the id and results, then starts animations and effects
	/// and picks the state that UpdateFrame will use to decide when the action ends.
	/// </summary>
	public void PlayAction(int actionId, Dictionary<SKHero.RS_TYPE, int> dictRS)
	{
		this.actionId = actionId;
		actionRS = dictRS;
		
		// Depth is reapplied from defaultPosition.z on every action, while x and y are kept.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, defaultPosition.z - depth);
		// Called for every action, but only ids 1000–1039 show a word.
		PlaySkillWord(actionId);
		switch (actionId)
		{
		//返回
		case 100:
			RunBack();
			break;
			
		//待命
		case 0:
			PlayIdle();
			break;
			
		//受伤
		case 14:
			// Uses a fixed id 0 ("hurt_0"), while case 5 below picks a random hurt variant. Both
			// then wait in state 5 for the clip to end.
			Play(Hero_Anim.HURT, 0);
			actionResponse(SKHero.RS_TYPE.HP_DOWN);
			actionResponse(SKHero.RS_TYPE.SP_DOWN);
			SetState(5);
			break;
			
		//受伤
		case 5:
			Play(Hero_Anim.HURT);
			actionResponse(SKHero.RS_TYPE.HP_DOWN);
			actionResponse(SKHero.RS_TYPE.SP_DOWN);
			SetState(5);
			break;
			
		case 110:
		case 111:
			// Moves 325 units in the facing direction. For example, localDirection -1 at x = 200
			// gives a target x of -125.
			Vector3 offset = new Vector3(325 * localDirection, 0, 0);
			Vector3 destPos = transform.localPosition + offset;
			RunTo(destPos);
			break;
			
		//战斗
		case 3:
			// Attack type: any evade forces Normal. Otherwise a QTE_AY_ID key means QTE, and
			// attackAY is initialised only when that id is not -1. Failing both, IS_CRITICAL means
			// Crit.
			SetState(120);
			AttackQueue.Type type = AttackQueue.Type.Normal;
			attackAY.Reset();
			if (!actionRS.ContainsKey(SKHero.RS_TYPE.IS_EVADE))
			{
				if (actionRS.ContainsKey(SKHero.RS_TYPE.QTE_AY_ID))
				{
					type = AttackQueue.Type.QTE;
					if (actionRS[SKHero.RS_TYPE.QTE_AY_ID] != -1)
						attackAY.Init(actionRS[SKHero.RS_TYPE.QTE_AY_ID]);
				}
				else if (actionRS.ContainsKey(SKHero.RS_TYPE.IS_CRITICAL))
				{
					type = AttackQueue.Type.Crit;
				}
			}
			// The first queued clip starts now. IsAttackFinished chains the rest from UpdateFrame.
			attackQueue.StartAttack(type);
			PlayAttackQuece();
			break;
			
		case 112:
			RunBack();
			break;

		//死亡
		case 9:
			Play(Hero_Anim.DEAD);
			SetState(9);
			break;

		//胜利
		case 11:
			Play(Hero_Anim.WIN);
			break;

		case 13:
			// Starts the full-screen action with this hero's frame, side and level. State 13 then
			// waits for it to close.
			SKBattleScreenAction.sStartAction(hero.battleMain.GetFrameCount(), defaultDirection, hero.char_level, hero.ayList);
			Play(Hero_Anim.SKILL, 1);
			SetState(13);
			SKSoundManager.sPlaySE(BattleSE.Rage);
			break;

		case 1000:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(0);
			break;

		case 1001:
			SetState(120);
			Play(Hero_Anim.SKILL_ATTACK, 2);
			// actionId - 1000 is 1 here, so this is the same as PlayFXSkill(1). Effect 1 is held
			// in slot 1 until state 120 stops it.
			PlayFXSkill(actionId - 1000);
			break;

		case 1002:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(actionId - 1000);
			break;

		case 1003:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(3);
			break;

		case 1004:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(4);
			break;

		case 1005:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(5);
			break;

		case 1006:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(6);
			break;

		case 1007:
			SetState(120);
			actionResponse(SKHero.RS_TYPE.HP_UP);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(7);
			break;

		case 1008:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(8);
			break;

		case 1009:
			// State 121 waits 0.5 s and ends once the hero is back in an idle clip.
			SetState(121);
			Play(Hero_Anim.SKILL);
			SetTransparent();
			break;

		case 1010:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(6);
			break;

		case 1011:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(7);
			break;

		case 1012:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(12);
			break;

		case 1014:
			SetState(120);
			Play(Hero_Anim.ATTACK);
			PlayFXSkill(14);
			break;

		case 1015:
			// State 0 leaves nothing for UpdateFrame to do. If buff 22 is already held,
			// PlayFXBuff(22) takes its replay branch.
			SetState(0);
			PlayFXEffect(6);
			PlayFXBuff(22);
			break;

		case 1017:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(4);
			break;

		case 1018:
			SetState(121);
			actionResponse(SKHero.RS_TYPE.HP_UP);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(actionId - 1000);
			break;

		case 1019:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(19);
			break;

		case 1020:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(5);
			break;

		case 1021:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(21);
			break;

		case 1022:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(22);
			PlayFXBuff(8);
			break;

		case 1023:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(23);
			break;

		case 1024:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(10);
			break;

		case 1025:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(23);
			break;

		case 1026:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(11);
			break;

		case 1027:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(27);
			break;

		case 1028:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(13);
			break;

		case 1029:
			SetState(121);
			actionResponse(SKHero.RS_TYPE.HP_UP);
			Play(Hero_Anim.RELIVE);
			PlayFXSkill(29);
			break;

		case 1031:
			SetState(121);
			Play(Hero_Anim.SKILL);
			// The buff effect goes on this hero when WLHD_SELF is present and on the opponent
			// otherwise.
			if (actionRS.ContainsKey(SKHero.RS_TYPE.WLHD_SELF))
			{
				PlayFXBuff(15);
			}
			else
			{
				GetOpHeroObj().PlayFXBuff(15);
			}
			break;

		case 1032:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(32);
			break;

		case 1033:
			SetState(120);
			Play(Hero_Anim.CAST, 0);
			PlayFXSkill(33);
			break;

		case 1034:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(34);
			break;

		case 1035:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(35);
			break;

		case 1036:
			SetState(120);
			Play(Hero_Anim.SKILL);
			PlayFXSkill(36);
			break;

		case 1037:
			SetState(120);
			Play(Hero_Anim.CAST, 0);
			break;

		case 1038:
			// No SetState here, because PlayFXSkill(38) picks state 0 or 120 from SKILL_BZ_BACK.
			Play(Hero_Anim.CAST, 1);
			PlayFXSkill(38);
			break;

		case 123:
			// Needs SKILL_BZ_BACK in actionRS, because the indexer throws on a missing key. A
			// value of 0 becomes an evade. Removing the key makes PlayFXSkill(38) take its forward
			// branch and state 120. actionRS arrives through bz_return, so these edits also change
			// the other hero's dictionary.
			if (actionRS[SKHero.RS_TYPE.SKILL_BZ_BACK] == 0)
			{
				actionRS.Add(SKHero.RS_TYPE.IS_EVADE, 1);
			}
			actionRS.Remove(SKHero.RS_TYPE.SKILL_BZ_BACK);
			Play(Hero_Anim.CAST, 1);
			PlayFXSkill(38);
			break;

		case 1039:
			SetState(121);
			Play(Hero_Anim.SKILL);
			PlayFXBuff(24);
			break;

		case 203:
			// The pet jumps next to the opponent. State 203 ends when both the pet's move and this
			// hero's timer are done.
			PetRunAtt();
			SetState(203);
			break;

		case 204:
			petObj.JumpBack();
			SetState(204);
			break;

		case 3000:
		case 3001:
		case 3002:
		case 3004:
		case 3005:
		case 3009:
		case 3010:
		case 3012:
			// Pet attack actions share state 200. SetState starts the pet's attack clip and the
			// effect is resolved through the pet's triggers.
			SetState(200);
			break;

		case 3003:
			// Pet skill actions use state 202, which ends when the pet's clip stops.
			SetState(202);
			actionResponse(SKHero.RS_TYPE.HP_UP);
			PlayFXSkill(18);
			break;

		case 3006:
			SetState(202);
			PlayFXSkill(40);
			break;

		case 3007:
			SetState(202);
			PlayFXSkill(21);
			break;

		case 3008:
			SetState(202);
			actionResponse(SKHero.RS_TYPE.SP_UP);
			PlayFXSkill(18);
			break;

		case 3011:
			SetState(202);
			actionResponse(SKHero.RS_TYPE.HP_UP);
			Play(Hero_Anim.RELIVE);
			PlayFXSkill(29);
			petObj.Play(Pet_Anim.SKILL);
			break;
		}
	}
	
	/// <summary>
	/// Callback for the effect started in state 13. State 18 has no UpdateFrame case, so only the
	/// "stop" tag ends the action.
	/// </summary>
	public void EventAYFXTrigger(SKFXEvent tEvent)
	{
		if (tEvent.tag.Equals("stop"))
		{
			StopAction();
		}
	}
	
	public void FXTrigger (SKFXEvent tEvent)
	{
		CheckTrigger(tEvent.tag);
	}

	/// <summary>
	/// While the attack queue is active and another clip is queued, or an AY attack id is set, an
	/// "attack" tag is rewritten to "hit". Only the final strike then takes the full "attack"
	/// branch that applies damage. The event object itself is modified.
	/// </summary>
	public void UserTrigger (UserTriggerEvent tEvent)
	{
		if (tEvent.tag.Equals("attack") && attackQueue.IsActive())
		{
			if (attackQueue.HashNext() || attackAY.IsAYAttackID())
			{
				tEvent.tag = "hit";
			}
		}
		
		CheckTrigger(tEvent.tag);
	}
	
	/// <summary>
	/// "attack" and "cast" resolve the strike once: opponent reaction, buff effects and the damage
	/// and heal numbers. "hit" and "attack_hit" only replay visuals. The other tags are one-off
	/// hooks sent by animations and effects.
	/// </summary>
	public void CheckTrigger(string tag)
	{
		if (tag.Equals("attack") || tag.Equals("cast"))
		{
			if (attackAY.IsAYWaterID())
			{
				hero.AYWaterRunRemove();
			}
			
			if (actionId == 1038 || actionId == 123)
			{
				GetOpHeroObj().PlayFXEffect(9);
				if (actionId == 123)
				{
					GetOpHeroObj().SetState(122);
					GetOpHeroObj().SetActionWait(0.5f);
				}
			}
			
			if (actionId == 1004)
			{
				SKScreenShake.StartShakePosition(new Vector3(8, 8, 8), 1f);
			}
			
			if (actionId == 1014)
			{
				PlayFXEffect(4);
			}
			
			//闪
			if (actionRS.ContainsKey(SKHero.RS_TYPE.IS_EVADE))
			{
				if (actionRS.ContainsKey(SKHero.RS_TYPE.OP_SKILL_CYS))
				{
					GetOpHeroObj().PlayFXSkill(16);
					StateNextStep();
					SetActionWait(0.5f);
				}
				else
				{
					GetOpHeroObj().Play(Hero_Anim.EVADE);
					GetOpHeroObj().PlayFXEffect(14);
				}
				return;
			}

			//对方宠物格挡
			if (actionRS.ContainsKey(SKHero.RS_TYPE.OP_PET_BLOCK))
			{
				// The opponent runs pet action 3006 with a null result dictionary, so its own
				// actionResponse calls return without effect.
				GetOpHeroObj().PlayAction(3006, null);
				StateNextStep();
				SetActionWait(0.5f);
			}
			else if (actionId == 1001 || actionId == 1002)
			{
				PlaySEHit();
				GetOpHeroObj().PlayFXEffect(2);
				GetOpHeroObj().Play(Hero_Anim.MA_BI);
				StateNextStep();
				SetActionWait(0.5f);
			}
			else if (actionId == 1027 || actionId == 3004)
			{
				PlaySEHit();
				GetOpHeroObj().Play(Hero_Anim.BING_DONG);
				StateNextStep();
				SetActionWait(0.5f);
			}
			else if (actionId == 1038 || actionId == 123)
			{
				PlaySEHit();
				GetOpHeroObj().PlayFXEffect(7);
				StateNextStep();
				SetActionWait(0.5f);
			}
			else if (actionResponseExistBuff(2))
			{
				PlaySEHit();
				GetOpHeroObj().Play(Hero_Anim.YUN_XUAN);
				StateNextStep();
				SetActionWait(0.8f);
			}
			else if (hero.opHero.IsExistBuff(6) || hero.opHero.IsExistBuff(4))
			{
				StateNextStep();
				SetActionWait(0.5f);
			}
			else if (hero.opHero.IsExistBuff(7))
			{
				SKFXBase fx = GetOpHeroObj().GetFXDict(2, 7);

				if (fx != null)
				{
					((SKFXJinZhongZhao)fx).PlayBlock();
				}
				StateNextStep();
				SetActionWait(0.5f);
			}
			else
			{
				PlaySEHit();
				if (actionRS.ContainsKey(SKHero.RS_TYPE.IS_CRITICAL))
				{
					GetOpHeroObj().PlayFXEffect(12);
				}
				//格挡
				if (actionRS.ContainsKey(SKHero.RS_TYPE.IS_BLOCK) && actionRS[SKHero.RS_TYPE.IS_BLOCK] == 1)
				{
					GetOpHeroObj().PlayFXEffect(13);
					GetOpHeroObj().Play(Hero_Anim.BLOCK);
					if (actionId == 3)
					{
						GetOpHeroObj().PlayFXEffect(0);
					}
				}
				else
				{					
					if (ShowBowArrow())
					{
						GetOpHeroObj().PlayFXEffect(5);
					}
					GetOpHeroObj().Play(Hero_Anim.HURT);
					
					if (actionId == 3)
					{
						GetOpHeroObj().PlayFXEffect(0);
						GetOpHeroObj().PlayFXEffect(1);
					}
				}
			}
			
			if (actionId == 1033)
			{
				GetOpHeroObj().PlayFXEffect(10);
			}
			
			// A pet block suppresses the buff effect even when BUFF_ID is present.
			if (actionRS.ContainsKey(SKHero.RS_TYPE.BUFF_ID) && !actionRS.ContainsKey(SKHero.RS_TYPE.OP_PET_BLOCK))
			{
				int buff_id = actionRS[SKHero.RS_TYPE.BUFF_ID];
				GetOpHeroObj().PlayFXBuff(buff_id);
			}
			
			if (actionId == 1008)
			{
				actionResponse(SKHero.RS_TYPE.SP_DAMAGE, actionRS);
			}
			else if (actionId == 2015)
			{
				PlayFXEffect(2);
			}
			else if (actionId == 3000)
			{
				actionResponse(SKHero.RS_TYPE.HP_UP);
			}
			
			// Damage is applied last, after all visuals. actionResponse returns early when there
			// is no DAMAGE key.
			actionResponse(SKHero.RS_TYPE.DAMAGE);
			
			if (actionId == 3)
			{
				SKTimeScale.StartActionHit();
			}
		}
		else if (tag.Equals("attack_hit") || tag.Equals("hit"))
		{	
			//闪
			if (actionRS.ContainsKey(SKHero.RS_TYPE.IS_EVADE) || actionRS.ContainsKey(SKHero.RS_TYPE.OP_PET_BLOCK))
			{
				return;
			}

			if (!(hero.opHero.IsExistBuff(6) || hero.opHero.IsExistBuff(4)) && !hero.opHero.IsExistBuff(7))
			{
				PlaySEHit();
				
				if (actionRS.ContainsKey(SKHero.RS_TYPE.IS_BLOCK) && actionRS[SKHero.RS_TYPE.IS_BLOCK] == 1)
				{
					GetOpHeroObj().Play(Hero_Anim.BLOCK);
					if (actionId == 3)
					{
						GetOpHeroObj().PlayFXEffect(0);
					}
				}
				else
				{
					if(ShowBowArrow())
					{
						GetOpHeroObj().PlayFXEffect(5);
					}
					GetOpHeroObj().Play(Hero_Anim.HURT);
					if (actionId == 3)
					{
						GetOpHeroObj().PlayFXEffect(0);
						GetOpHeroObj().PlayFXEffect(1);
					}
				}
			}

			if (actionId == 3)
			{
				SKTimeScale.StartActionHit();
			}
		}
		else if (tag.Equals("reappear"))
		{
			SetShow(true, true);
		}
		else if (tag.Equals("xzs_back"))
		{
			StopXianZhangShu();
		}
		else if (tag.Equals("bz_return"))
		{
			// This hero goes idle and the opponent runs action 123 with this hero's actionRS. It
			// is the same dictionary object, which action 123 edits.
			PlayIdle();
			GetOpHeroObj().PlayAction(123, actionRS);
		}
		else if (tag.Equals("se"))
		{
			PlaySEWeapon();
		}
		else if (tag.Equals("ay_end"))
		{
			attackAY.Stop();
		}
		else if (tag.Equals("ay_wood"))
		{
			actionResponse(SKHero.RS_TYPE.AY_HP_UP);
			actionResponse(SKHero.RS_TYPE.AY_SP_UP);
		}
	}

	/// <summary>
	/// Call once per frame. The timer advances first, then the current state decides whether the
	/// action is over and calls StopAction.
	/// </summary>
	public void UpdateFrame()
	{
		if (!IsActionFinish())
		{
			curTime += Time.deltaTime;
		}

		switch (state)
		{
		case 5:
			//受伤， 待机
			if (!IsPlaying ())
			{
				PlayIdle();
				StopAction();
			}
			break;
		
		case 1:
			//返回， 待机
			if (!IsActionFinish())
			{
				// Steps by velocity times frame time until the timer runs out. The hero is then
				// snapped to destPos to drop any overshoot. Only an exact return to
				// defaultPosition restores the default facing.
				transform.localPosition += moveDirection * Time.deltaTime;
			}
			else
			{
				transform.localPosition = destPos;
				if (transform.localPosition == defaultPosition)
				{
					ResetTransform();
				}
				PlayIdle();
				// Stops the effect 15 that RunTo stored in slot 0.
				StopFXDict(0, 15);
				StopAction();
			}
			break;
				
		case 120:
			//攻击， 待机
			if (IsAttackFinished())
			{
				// Removes a held skill effect from slot 1, which PlayFXSkill fills only for ids 1
				// and 14. Action 1005 ends in PI_LAO, so later PlayIdle calls keep that clip.
				if (actionId >= 1000 && actionId <= 1039)
				{
					StopFXDict(1, actionId - 1000);
				}

				if (actionId == 1005)
				{
					Play(Hero_Anim.PI_LAO);
				}
				else
				{
					PlayIdle();
				}
				SKBattleScreenAction.sClose();
			}
			
			// Step 0 waits for the opponent's reaction clip to end and idles it. A later step ends
			// the action once both heroes are idle and the timer has run out. After action 123 the
			// opponent is stopped as well.
			if (0 == stateStep)
			{
				if (!GetOpHeroObj().IsPlaying())
				{
					GetOpHeroObj().PlayIdle();
					StateNextStep();
				}
			}
			else
			{
				if (!GetOpHeroObj().IsPlaying())
				{
					GetOpHeroObj().PlayIdle();
				}
				if (IsIdle() && GetOpHeroObj().IsIdle() && IsActionFinish())
				{
					StopAction();
					
					if (actionId == 123)
					{
						GetOpHeroObj().StopAction();
					}
				}
			}
			break;
				
		case 121:
			// Returns to idle when the skill clip ends, then stops once the 0.5 s wait from
			// SetState(121) has passed.
			if (!IsPlaying())
			{
				PlayIdle();
			}
			
			if (IsActionFinish() && IsIdle())
			{
				StopAction();
			}
			break;
					
		case 13:
			if (!IsPlaying() && !IsIdle())
			{
				PlayIdle();
			}
			// Waits for the screen action to close, then either plays the AY word effect and waits
			// in state 18 for its "stop" tag, or ends directly when GetSpawnAYTreaID returns -1.
			if (!SKBattleScreenAction.sIsPlaying())
			{
				int triggerID = hero.GetSpawnAYTreaID();
				if (triggerID != -1)
				{
					SKFXManager.sGetInst().PlayAYFXWord(triggerID, EventAYFXTrigger);
					SetState(18);
				}
				else
				{
					StopAction();
				}
			}
			break;
				
		case 122:
			// Set on the opponent by the action 123 trigger together with a 0.5 s wait.
			if (IsActionFinish())
			{
				StopAction();
			}
			break;
				
		case 0:
			break;
				
		case 9:
			//死亡， 不动
			if (!IsPlaying())
			{
				// Ends the action when the death clip stops, without going back to idle.
				StopAction();
			}
			break;

		case 203:
			//宠物跑动， 待机
			if (petObj.IsActionFinish() && IsActionFinish())
			{
				StopAction ();
			}
			petObj.UpdateFrame();
			break;

		case 204:
			petObj.UpdateFrame();
			if (petObj.IsActionFinish())
			{
				StopAction();
			}
			break;
			
		case 200:
			//宠物攻击
			if (!IsActionFinish())
			{
				break;
			}
			if (0 == stateStep)
			{
				if (!GetOpHeroObj().IsIdle() && !GetOpHeroObj().IsPlaying())
				{
					GetOpHeroObj().PlayIdle();
					StateNextStep();
				}
			}
			else
			{
				if (petObj.IsActionFinish())
				{
					StopAction();
				}
			}
			petObj.UpdateFrame();
			break;
		
		case 202:
			//宠物技能
			if (!petObj.IsPlaying())
			{
				petObj.PlayIdle();
				StopAction();
			}
			break;
		}
	}
	
	public void SetStartPos()
	{
		// Places the hero 500 units behind its default spot relative to its facing. For example,
		// localDirection 1 with default x -300 gives -800.
		Vector3 offset = new Vector3(500 * localDirection, 0, 0);
		Vector3 pos = defaultPosition - offset;
		SetPosition(pos);
	}

	public float GetOpDistance()
	{
		// Horizontal distance only. The fireball and wind-blade effects use it as their travel
		// length.
		return Math.Abs(transform.localPosition.x - GetOpHeroObj().transform.localPosition.x);
	}
	
	public void SetPositionX(float x)
	{
		// The two-argument Vector3 constructor sets z to 0, so the depth from PlayAction is lost.
		SetPosition(new Vector3(x, defaultPosition.y));
	}
	
	public void SetPosition(Vector3 pos)
	{
		transform.localPosition = pos;
	}
	
	public void SetShow(bool isShow, bool showShadow)
	{
		// A colour alpha of 0 hides the mesh, while the shadow can stay on independently.
		if (isShow)
		{
			boneAnim.SetMeshColor(new Color(1, 1, 1, 1));
		}
		else
		{
			boneAnim.SetMeshColor(new Color(0, 0, 0, 0));
		}
		if (null != shadowGObj)
			shadowGObj.SetActive(showShadow);
	}
	
	public void SetTransparent()
	{
		boneAnim.SetMeshColor(new Color(1, 1, 1, 0.8f));
	}
	
	//动作滞留时间
	public void SetActionWait(float time)
	{
		// Alias of SetActionTime.
		SetActionTime(time);
	}
	
	//动作滞留时间
	public void SetActionTime(float time)
	{
		// Restarts the timer. A time of 0 makes IsActionFinish true at once.
		curTime = 0;
		finishTime = time;
	}
	
	//当前动作时间滞留
	public bool IsActionFinish()
	{
		return curTime >= finishTime;
	}
	
	//回到起始点
	public void RunBack()
	{
		RunTo(defaultPosition);
	}
	
	public void RunTo(Vector3 pos)
	{
		// Example: moving from x 0 to x 500 at runSpeed 1000 gives a velocity of (1000,0,0) and a
		// finish time of 0.5 s. A zero offset gives zero velocity and time 0, so state 1 finishes
		// on the next frame.
		destPos = pos;
		Vector3 offset = pos - transform.localPosition;
		moveDirection = offset.normalized * runSpeed;
		SetActionTime(offset.magnitude / runSpeed);
		
		FaceDirection(offset);
		Play(Hero_Anim.RUN);
		PlayFXEffect(15);
		SetState(1);
	}
	
	public void PetRunAtt()
	{
		// The pet lands 100 units short of the opponent on the pet's side, with the pet's effect
		// depth added to z.
		Vector3 offset = GetOpHeroObj().transform.localPosition;
		offset.x -= petObj.defaultDirection * 100;
		offset.z += petObj.mFXPosZ;
		petObj.JumpTo(offset);
	}
	
	//role response===================================================================
	public bool actionResponseExistBuff(int buff_id)
	{
		// True only when the results hold BUFF_ID equal to buff_id. A null actionRS gives false.
		if ((actionRS != null) && actionRS.ContainsKey(SKHero.RS_TYPE.BUFF_ID) && actionRS[SKHero.RS_TYPE.BUFF_ID] == buff_id)
		{
			return true;
		}
		return false;
	}
	
	public void actionResponse(SKHero.RS_TYPE type)
	{
		actionResponse(type, actionRS);
	}
	
	public void actionResponse(SKHero.RS_TYPE type, Dictionary<SKHero.RS_TYPE, int> dict)
	{
		// Does nothing on a null dictionary or a missing key. Each type applies its value to this
		// hero or the opponent and spawns a floating number.
		if ((null == dict) || (!dict.ContainsKey(type)))
		{
			return;
		}
		int value = dict[type];
		switch (type)
		{
		case SKHero.RS_TYPE.DAMAGE:
			SKBattleNumberManager.TYPE tp = SKBattleNumberManager.TYPE.DAMAGE;
			// For the number style, a critical takes precedence over a block.
			if (dict.ContainsKey(SKHero.RS_TYPE.IS_CRITICAL) && dict[SKHero.RS_TYPE.IS_CRITICAL]==1)
			{
				tp = SKBattleNumberManager.TYPE.DAMAGE_CRIT;
			}
			else if (dict.ContainsKey(SKHero.RS_TYPE.IS_BLOCK) && dict[SKHero.RS_TYPE.IS_BLOCK] == 1)
			{
				tp = SKBattleNumberManager.TYPE.DAMAGE_BLOCK;
			}
			if (value < 0)
			{
				Debug.LogError("=============damage =====" + value);
			}
			if (value > 0)
			{
				if (dict.ContainsKey(SKHero.RS_TYPE.IS_CRITICAL) || dict.ContainsKey(SKHero.RS_TYPE.QTE_AY_ID))
				{
					SKScreenShake.StartShakePosition(new Vector3(4, 4, 4), 0.5f);
				}
				// The attacker's CheckDamage runs first, then the opponent's reduction.
				// srcAttValue is the pre-reduction damage used for return damage. Anger uses
				// integer division, for example 200 damage against hpMax 1000 gives 200*50/1000 =
				// 10.
				value = hero.CheckDamage(value);
				int srcAttValue = value;
				value = hero.opHero.ReducedDamage(type, value);
				hero.AddAnger(value * 50 / hero.opHero.hpMax);
				hero.opHero.AddHp(-value);
				SKBattleNumberManager.sCreateNumber(GetOpHeroObj().defaultDirection, tp, -value, GetOpHeroObj().transform.localPosition);
				
				if (hero.opHero.IsDead())
				{
					SKTimeScale.StartActionDead();
				}
				hero.opHero.CheckReturnDamage(srcAttValue);
			}
			break;

		case SKHero.RS_TYPE.HP_DOWN:
			// HP_DOWN damages this hero itself, after its own reduction.
			value = hero.ReducedDamage(type, value);
			hero.AddHp(-value);
			SKBattleNumberManager.sCreateNumber(defaultDirection, SKBattleNumberManager.TYPE.DAMAGE, -value, transform.localPosition);
			if (hero.IsDead())
			{
				SKTimeScale.StartActionDead();
			}
			break;

		case SKHero.RS_TYPE.HP_UP:
		case SKHero.RS_TYPE.AY_HP_UP:
			hero.AddHp(value);
			SKBattleNumberManager.sCreateNumber(defaultDirection, SKBattleNumberManager.TYPE.HP_UP, value, transform.localPosition);
			break;

		case SKHero.RS_TYPE.SP_DOWN:
			hero.AddSp(-value);
			SKBattleNumberManager.sCreateNumber(defaultDirection, SKBattleNumberManager.TYPE.SP_DOWN, -value, transform.localPosition);
			break;

		case SKHero.RS_TYPE.SP_DAMAGE:
			// SP_DAMAGE drains the opponent's SP, not this hero's.
			hero.opHero.AddSp(-value);
			SKBattleNumberManager.sCreateNumber(GetOpHeroObj().defaultDirection, SKBattleNumberManager.TYPE.SP_DOWN, -value, GetOpHeroObj().transform.localPosition);
			break;

		case SKHero.RS_TYPE.SP_UP:
		case SKHero.RS_TYPE.AY_SP_UP:
			hero.AddSp(value);
			SKBattleNumberManager.sCreateNumber(defaultDirection, SKBattleNumberManager.TYPE.SP_UP, value, transform.localPosition);
			break;
		}
	}
	
	//FX================================================================
	//特效
	public void PlayFXEffect(int id)
	{
		// Ids that the manager has but the switch below does not list are fetched and never
		// positioned or played.
		SKFXBase fx = SKFXManager.sGetInst().GetFXEffect(id);
		if (null == fx)
		{
			return;
		}
		switch (id)
		{
		case 0:
			fx.SetTransform(transform, new Vector3(0, 0, mFXPosZ));
			((SKFXParticleArray)fx).PlayRandom();
			break;
		case 1:
			fx.SetTransform(transform, new Vector3(0, 0, mFXPosZ));
			((SKFXParticleArray)fx).PlayRandom(); 
			break;
		case 2:
		// These effects hide the hero's mesh but keep its shadow. Their trigger tags, such as
		// "reappear", come back through CheckTrigger.
		case 7:
			fx.SetTransform(animTransform, new Vector3(0, 0, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			fx.Play();
			SetShow(false, true);
			break;
		case 15:
			// Not played here. It is stored in slot 0 and stopped by state 1 when the move ends.
			fx.selfTransform.localPosition = new Vector3(-30, 0, mFXPosZ * -1);
			AddFXDict(0, id, fx);
			break;
		case 4:
			fx.SetTransform(animTransform, new Vector3(0, 0, mFXPosZ));
			fx.Play();
			break;
		case 5:
			fx.SetTransform(boneAnim.GetBoneTransform("body"), new Vector3(0, 0, mFXPosZ));
			fx.Play();
			break;
		case 3:
		case 6:
		case 8:
		case 9:
		case 10:
		case 11:
			fx.SetTransform(transform, new Vector3(0, 0, mFXPosZ));
			fx.Play();
			break;
		case 12:
			fx.SetTransform(animTransform, new Vector3(130, 280, mFXPosZ), true, false);
			fx.Play();
			break;
		case 13:
			fx.SetTransform(animTransform, new Vector3(60, 100, mFXPosZ), true, false);
			fx.Play();
			break;
		case 14:
			fx.SetTransform(animTransform, new Vector3(0, 30, mFXPosZ), true, false);
			fx.Play();
			break;
		}
	}
	
	public void PlayFXSkill(int id)
	{		
		SKFXBase fx = SKFXManager.sGetInst().GetFXSkill(id);
		if (null == fx)
		{
			return;
		}
		switch (id)
		{
		//火球术
		case 0:
			fx.SetTransform(animTransform, new Vector3(10, 100, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			// The projectile's miss or hit variant follows IS_EVADE, and the current distance to
			// the opponent is passed as its travel length.
			if (actionRS.ContainsKey(SKHero.RS_TYPE.IS_EVADE))
			{
				((SKFXHuoQiuShu)fx).Play(SKFXHuoQiuShu.Action.Miss, GetOpDistance());
			}
			else
			{
				((SKFXHuoQiuShu)fx).Play(SKFXHuoQiuShu.Action.Hit, GetOpDistance());
			}
			break;
		case 1:
			fx.SetTransform(boneAnim.GetBoneTransform("hand_r"), new Vector3(0, 0, mFXPosZ));
			AddFXDict(1, id, fx);
			fx.Play();
			break;
		case 3:
			fx.SetTransform(animTransform, new Vector3(80, 0, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			if (actionRS.ContainsKey(SKHero.RS_TYPE.IS_EVADE))
			{
				((SKFXFengRenShu)fx).Play(SKFXFengRenShu.Action.Miss, GetOpDistance());
			}
			else
			{
				((SKFXFengRenShu)fx).Play(SKFXFengRenShu.Action.Hit, GetOpDistance());
			}
			break;
		//炮哮
		case 12:
			fx.SetTransform(animTransform, new Vector3(0, 0, mFXPosZ));
			((SKFXPaoXiao)fx).Play(defaultDirection);
			// The hit resolves immediately rather than waiting for a trigger tag.
			CheckTrigger("attack");
			break;
		case 14:
			fx.SetTransform(boneAnim.GetBoneTransform("head"), new Vector3(0, 0, mFXPosZ));
			AddFXDict(1, id, fx);
			fx.Play();
			break;
		case 16:
			fx.SetTransform(transform, new Vector3(0, 0, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			SetShow(false, false);
			fx.Play();
			break;
		case 2:
		case 7:
		case 8:
		case 23:
		case 32:
		case 34:
		case 35:
		case 36:
		case 41:
		case 43:
		case 44:
		case 45:
			fx.SetTransform(GetOpHeroObj().transform, new Vector3(0, 0, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			fx.Play();
			break;
		case 27:
			fx.SetTransform(GetOpHeroObj().animTransform, new Vector3(0, 0, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			fx.Play();
			break;
		case 38:
			fx.SetTransform(animTransform, new Vector3(0, 0, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			// SKILL_BZ_BACK selects the variant and ends in state 0. Without it the effect plays
			// the other variant and state 120 waits for the attack.
			if (actionRS.ContainsKey(SKHero.RS_TYPE.SKILL_BZ_BACK))
			{
				((SKFXBaoZhu)fx).Play(1);
				SetState(0);
			}
			else
			{
				((SKFXBaoZhu)fx).Play(0);
				SetState(120);
			}
			break;
		case 4:
		case 5:
		case 19:
			fx.SetTransform(animTransform, new Vector3(0, 0, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			fx.Play();
			break;
		case 13:
		case 33:
		case 40:
			fx.SetTransform(animTransform, new Vector3(0, 0, mFXPosZ));
			fx.Play();
			break;
		case 18:
		case 21:
		case 22:
		case 29:
			fx.SetTransform(transform, new Vector3(0, 0, mFXPosZ));
			fx.Play();
			break;
		case 6:
			fx.SetTransform(GetOpHeroObj().animTransform, new Vector3(50, 0, mFXPosZ));
			CheckTrigger("attack");
			fx.Play();
			break;
		case 42:
			fx.SetTransform(transform, new Vector3(0, 0, mFXPosZ));
			fx.RegisterTrigger(FXTrigger);
			fx.Play();
			break;
		}
	}
	
	public void PlayFXBuff(int id)
	{
		SKFXBase fx = null;
		// Buffs 11, 15 and 22 replay their existing slot 2 effect. For any other id that is
		// already held, the early check below returns, so each buff keeps a single instance.
		if (id == 11)
		{
			fx = GetFXDict(2, id);
			if (null != fx)
			{
				fx.Play();
				return;
			}
		}
		else if (id == 15)
		{
			fx = GetFXDict(2, id);
			if (null != fx)
			{
				((SKFXLeiYun)fx).PlayThunder();
				PlayFXEffect(2);
				return;
			}
		}
		else if (id == 22)
		{
			fx = GetFXDict(2, id);
			if (null != fx)
			{
				// Repeating buff 22 gives the opponent a 0.5 s wait and routes the held effect's
				// triggers back to CheckTrigger.
				GetOpHeroObj().SetActionWait(0.5f);
				((SKFXXianZhangShu)fx).PlayAttack();
				fx.RegisterTrigger(FXTrigger);
				return;
			}
		}
		if (null != GetFXDict(2, id))
		{
			return;
		}
		
		fx = SKFXManager.sGetInst().GetFXBuff(id);
		if (null == fx)
		{
			return;
		}
		switch (id)
		{
		case 2:
		case 13:
			fx.SetTransform(boneAnim.GetBoneTransform("head"), new Vector3(0, 0, mFXPosZ));
			AddFXDict(2, id, fx);
			fx.Play();
			break;
		//仙障术
		case 22:
			fx.SetTransform(animTransform, new Vector3(0, 0, mFXPosZ));
			AddFXDict(2, id, fx);
			SetShow(false, true);
			fx.Play();
			break;
		case 5:
		case 16:
		case 20:
			fx.SetTransform(transform, new Vector3(0, 0, mFXPosZ));
			AddFXDict(2, id, fx);
			fx.Play();
			break;
		default:
			fx.SetTransform(animTransform, new Vector3(0, 0, mFXPosZ));
			AddFXDict(2, id, fx);
			fx.Play();
			break;
		}
	}
	
	public bool AddFXDict(int type, int id, SKFXBase fx)
	{
		// Creates the slot dictionary on first use. A duplicate id keeps the existing entry and
		// returns false.
		if (mFXDict[type] == null)
		{
			mFXDict[type] = new Dictionary<int, SKFXBase>();
		}
		if (!mFXDict[type].ContainsKey(id))
		{
			mFXDict[type].Add(id, fx);
			return true;
		}
		return false;
	}
	
	public SKFXBase GetFXDict(int type, int id)
	{
		// Returns null when the slot or the id is absent, so callers can test whether an effect is
		// held.
		if (mFXDict[type] == null)
		{
			return null;
		}
		if (mFXDict[type].ContainsKey(id))
		{
			return mFXDict[type][id];
		}
		return null;
	}
	
	public bool StopFXDict(int type, int id)
	{
		// Stops the effect before removing it. Returns false when nothing is held under that id.
		if ((mFXDict[type] != null) && mFXDict[type].ContainsKey(id))
		{
			mFXDict[type][id].Stop();
			return mFXDict[type].Remove(id);
		}
		return false;
	}
	
	//停止仙障术
	public void StopXianZhangShu()
	{
		// Shows the mesh again after buff 22 hid it, then drops that buff and plays effect 6.
		SetShow(true, true);
		StopFXDict(2, 22);
		PlayFXEffect(6);
	}

	public void RemoveFXBuff(int buff_id)
	{
		//仙障术
		if (buff_id == 22)
		{
			return;
		}

		if (buff_id == 12)
		{
			// Ending buff 12 plays effect 11 and a hurt clip unless one is already current, then
			// resets the idle loop to the plain stand.
			PlayFXEffect(11);
			if (lastAnim != Hero_Anim.HURT)
				Play(Hero_Anim.HURT);
			idleAnim = Hero_Anim.IDLE;
		}
		if (buff_id == 1 || buff_id == 2 || buff_id == 3)
		{
			// Ending buffs 1, 2 or 3 forces the plain idle clip, which also resets idleAnim to
			// IDLE.
			PlayIdleDefault();
		}
		
		StopFXDict(2, buff_id);
	}
	
	public static void ScaleMirror(Transform trans)
	{
		// Flips the sign of the x scale, so two calls restore the original.
		trans.localScale = new Vector3(trans.localScale.x * -1, trans.localScale.y, trans.localScale.z);
	}
	
	public void InitPetTransform()
	{
		if (null == petObj)
		{
			return;
		}
		petObj.SetParent(parent);
		// The pet sits 130 units behind the hero on its facing side, 10 up and 1 deeper. It is
		// created only when pet_id is not -1.
		float defaultX = defaultDirection==DIRECTION_RIGHT ? -130 : 130;
		petObj.InitPosition(defaultPosition + new Vector3(defaultX, 10, 1), Vector3.one, defaultDirection);
	}
	
	public void PlaySkillWord(int heroAction)
	{
		// Example: action 1005 gives word 5. A hero at x = 600 gives offset 120. Action 100 gives
		// word -900 and shows nothing.
		int word = heroAction - 1000;
		float offset = transform.localPosition.x;
		
		offset -= 480;
		if (word >= 0 && word < 40)
		{
			hero.heroUI.SetSkillWord(word, offset);
		}
	}
	
	public void PlayWinWord(string word)
	{ 
		hero.heroUI.SetWinWord(word);
	}
	
	public void PlaySEHit()
	{
		SKSoundManager.sPlaySE(BattleSE.Hit);
	}
	
	public void PlaySEWeapon()
	{
		SKSoundManager.sPlaySE(BattleSE.Weapon);
	}
	
	public void PlaySESkill()
	{
		SKSoundManager.sPlaySE(BattleSE.Skill);
	}
	
	public void PlayAttackQuece()
	{
		// -1 means the queue has no clip to play.
		int attackID = attackQueue.GetNext();
		if (attackID != -1)
		{
			Play(Hero_Anim.ATTACK, attackID);
		}
	}

	public bool IsAttackFinished()
	{
		// Acts only once the current clip has stopped. Queued clips are played first, then any
		// active AY effect, then the queue's hold time runs down. It returns true when the queue
		// is inactive or when the hold time has run out, which also stops the queue.
		if (!IsPlaying())
		{
			if (!attackQueue.IsActive())
			{
				return true;
			}
			else
			{
				if (attackQueue.HashNext())
				{
					PlayAttackQuece();
				}
				else if (attackAY.IsActive())
				{
					if (!attackAY.IsPlaying())
						attackAY.PlayFX(this);
				}
				else
				{
					attackQueue.UpdateHoldTime();
					if (attackQueue.IsFinished())
					{
						attackQueue.Stop();
						return true;
					}
				}
			}
		}
		return false;
	}
}
