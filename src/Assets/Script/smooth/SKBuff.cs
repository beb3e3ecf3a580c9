/*
 * Timed battle status effects. SKBuff holds an id, a finish time and a running time that
 * UpdateFrame advances; IsFinish compares the two. A finish time of zero or less, such as the -1
 * used for endless effects, never ends by time. Subclasses add their own parameters, mostly
 * percentages applied with integer arithmetic, and some replace the finish rule. SKDefBuff numbers
 * the buff kinds from 0 upward.
 */
using System;

//可叠加buff父类
public class SKBuff
{
	public int iconId;
	
	public int id;
	public bool isDebuff;
	public int timeFinish;
	public int curTime;
	public bool pauseBuff;
	/// <summary>
	/// False marks a buff that removal effects should leave in place; only SKBuffXianZhangShu sets
	/// it.
	/// </summary>
	public bool canRemove = true; //是否可以被移除

	//构造
	public SKBuff(int id, int time)
	{
		this.id = id;
		this.timeFinish = time;
		pauseBuff = false;
	}

    /**
     * 状态重置
     */
	public virtual void Reset()
    {
        // Only the elapsed time is cleared; the finish time and subclass values stay.
        curTime = 0;
    }

    /**
     * time表示从开场到现在经过的时间
     */
	public virtual void UpdateFrame(int time)
	{
		// The argument is added to curTime, so each call must pass only the time elapsed since the
		// previous call.
		curTime += time;
	}
	
	//减少持续时间
	public void ReduceTime(int rate)
	{
		if (timeFinish != -1)
		{
			// Shortens the duration by a percentage using integer math: 1000 with rate 30 becomes
			// 700. Endless buffs (-1) are left alone.
			timeFinish = timeFinish * (100 - rate) / 100;
		}
	}

    /**
     * 状态结束判断
     */
	public virtual bool IsFinish()
	{
		// Non-positive durations never finish by time, which keeps -1 buffs alive until removed
		// some other way.
		if (timeFinish <= 0)
		{
			return false;
		}
		
        if (curTime >= timeFinish)
        {
            return true;
        }
        return false;
	}
}

class SKBuffDianRan : SKBuff
{
	public int damage;
	
	public SKBuffDianRan(int id, int time, int level)
		:base(id, time)
	{
		isDebuff = true;
		// Damage percent is a base value plus a per-level increase, both read from the game's
		// static values table.
		damage = KGameData.sJsObjData_GameStaticValues["SKILL_BURN_DAMAGE"].toInt();
		damage += level * KGameData.sJsObjData_GameStaticValues["SKILL_BURN_INCRE"].toInt();
	}
	
	/// <summary>
	/// This overload has no duration (-1), so it lasts until removed.
	/// </summary>
	public SKBuffDianRan(int id, int damage)
		:base(id, -1)
	{
		isDebuff = true;
		this.damage =  damage;
	}
	
	public int GetDamage(int curHp)
	{
		// Percent of current HP, never below 1: with damage 3, 500 HP gives 15 while 20 HP gives
		// 0, raised to 1.
		return Math.Max(curHp * damage / 100, 1);
	}
}

class SKBuffMaBi : SKBuff
{
	public SKBuffMaBi(int id, int time)
		:base(id, time)
	{
		isDebuff = true;
		pauseBuff = true;
	}
}

class SKBuffYunXuan : SKBuff
{
	public SKBuffYunXuan(int id, int time)
		:base(id, time)
	{
		isDebuff = true;
		pauseBuff = true;
	}
}

class SKBuffPiLao : SKBuff
{
	public int roundCount;
	
	public SKBuffPiLao(int id, int time, int roundCount)
		:base(id, time)
	{
		isDebuff = true;
		this.roundCount = roundCount;
	}
	
	public bool SkipRound()
	{
		// Returns true while rounds remain and always decrements: starting at 2, calls return
		// true, true, then false.
		bool skip = (roundCount > 0) ? true : false;
		roundCount--;
		return skip;
	}
	
	public bool IsStop()
	{
		return roundCount <= 0;
	}
}

class SKBuffFuSu : SKBuff
{
	public int hpUpRate;
	public int cureRate;
	
	public SKBuffFuSu(int id, int time, int hpUpRate, int cureRate)
		:base(id, time)
	{
		this.hpUpRate = hpUpRate;
		this.cureRate = cureRate;
	}
	
	public int GetHpUp(int hpMax)
	{
		// hpUpRate percent of max HP, raised by cureRate percent: 20, 50 and 1000 give
		// 20*1000*150/10000 = 300.
		return hpUpRate * hpMax * (100 + cureRate) / 10000;
	}
}

class SKBuffGangLeiHuTi : SKBuff
{
	public int absorbDamage;
	int absorbDamageMax;
	
	public SKBuffGangLeiHuTi(int id, int time, int absorbDamage)
		:base(id, time)
	{
		absorbDamageMax = absorbDamage;
		this.absorbDamage = absorbDamage;
	}
	
	/// <summary>
	/// Damage passes through only after exceeding the shield. Damage 80 against shield 50 returns
	/// 30 and leaves the shield at -30, which ends the buff.
	/// </summary>
	public int GetReducedDamage(int damage)
	{
		int dmg = 0;
		if (damage > absorbDamage)
		{
			dmg = damage - absorbDamage;
		}
		absorbDamage -= damage;
		return dmg;
	}
	
	/// <summary>
	/// A depleted shield cannot be refilled, and refills are capped at the starting amount.
	/// </summary>
	public void AddAbsorbDamage(int upNum)
	{
		if (absorbDamage <= 0)
		{
			return;
		}
		
		absorbDamage += upNum;
		absorbDamage = absorbDamage > absorbDamageMax ? absorbDamageMax : absorbDamage;
	}
	
	public override bool IsFinish()
	{
		// This buff ends only when the shield runs out; elapsed time is ignored.
		return (absorbDamage <= 0);
	}
}

class SKBuffQiXinJianZhen : SKBuff
{
	public int rateUp;
	public int hpDown;
	
	public SKBuffQiXinJianZhen(int id, int time, int rateUp, int hpDown)
		:base(id, time)
	{
		this.rateUp = rateUp;
		this.hpDown = hpDown;
	}
	
	public int GetHpDwon(int curHp)
	{
		return curHp * hpDown / 100;
	}
}

//流沙术
class SKBuffLiuShaShu : SKBuff
{
	public int speedRatio;
	
	public SKBuffLiuShaShu(int id, int time, int speedRatio)
		:base(id, time)
	{
		isDebuff = true;
		this.speedRatio = speedRatio;
	}
}

class SKBuffLieYangShu : SKBuff
{
	public int timeDelta;
	public int critUp;
	
	public SKBuffLieYangShu(int id, int time, int timeDelta, int critUp)
		:base(id, time)
	{
		this.timeDelta = timeDelta;
		this.critUp = critUp;
	}
	
	public int GetCritUp()
	{
		// Grows by critUp for each whole timeDelta elapsed: critUp 5, timeDelta 1000 and curTime
		// 2500 give 10. timeDelta must be nonzero.
		return  critUp * (curTime / timeDelta);
	}
}

//骨舞
class SKBuffGuWu : SKBuff
{
	public int speedUpNum;
	public int speedUp;
	
	public SKBuffGuWu(int id, int time, int speedUp)
		:base(id, time)
	{
		this.speedUp = speedUp;
		// Starts at one step; each SpeedUp adds another, so 10 becomes 20, then 30.
		this.speedUpNum = speedUp;
	}
	
	public void SpeedUp()
	{
		speedUpNum += speedUp;
	}
	
	public int GetSpeedUpNum()
	{
		return speedUpNum;
	}
}

class SKBuffBingDong : SKBuff
{
	public int damageRate;
	
	public SKBuffBingDong(int id, int time, int damageRate)
		:base(id, time)
	{
		isDebuff = true;
		this.damageRate = damageRate;
	}
	
	//获取伤害
	public int GetDamage(int damage)
	{
		return damage * damageRate / 100;
	}
}

class SKBuffXueZhiKuangBao : SKBuff
{
	public int debuffDownRate;
	//最大掉血比例
	public int hpLose;
	public int attUpRate;
	
	//构造函数
	public SKBuffXueZhiKuangBao(int id, int time, int debuffDownRate, int hpLose, int attUp)
		:base(id, time)
	{
		this.debuffDownRate = debuffDownRate;
		this.hpLose = hpLose;
		this.attUpRate = attUp;
	}
	
	public int GetDebuffDownRate()
	{
		return debuffDownRate;
	}
	
	public int GetAttUpRate(int hp, int hpMax)
	{
		// Scales with lost HP, reaching attUpRate when hpLose percent of max HP is gone. attUp 20,
		// hpMax 1000, hp 600 and hpLose 80 give 20*400*100/80000 = 10; full HP gives 0. hpMax and
		// hpLose must be nonzero.
		return attUpRate * (hpMax - hp) * 100 / (hpMax * hpLose);
	}
}

class SKBuffZuZhouZhiShang : SKBuff
{
	public int damage;
	public int curDamage;
	
	public SKBuffZuZhouZhiShang(int id, int time, int damage)
		:base(id, time)
	{
		isDebuff = true;
		this.damage = damage;
		this.curDamage = damage;
	}
	
	public int GetDamagePlus()
	{
		// Returns the current value, then raises it by the base for the next call: base 10 yields
		// 10, 20, 30.
		int retDmg = curDamage;
		curDamage += damage;
		return retDmg;
	}
}

class SKBuffWuLeiHongDing : SKBuff
{
	public int damage;
	
	public SKBuffWuLeiHongDing(int id, int time, int damage)
		:base(id, time)
	{
		isDebuff = true;
		this.damage = damage;
	}
	
	/// <summary>
	/// Shared by every instance and loaded from the static values table on first use; a loaded
	/// value of 0 is read again on each call.
	/// </summary>
	public static int changeRate = 0;
	
	public static bool IsChange(int rand)
	{
		if (changeRate == 0)
		{
			changeRate = KGameData.sJsObjData_GameStaticValues["SKILL_THUNDER_CHANGE_RATE"].toInt();
		}
		
		// True when the caller's random number falls below the shared rate.
		return (rand < changeRate);
	}
}

class SKBuffQiQingZhou : SKBuff
{
	public int damage;
	
	public SKBuffQiQingZhou(int id, int time)
		:base(id, time)
	{
		isDebuff = true;
		this.damage = 0;
	}
	
	public int GetDamage()
	{
		return damage;
	}
	
	public void AddDamage(int num)
	{
		damage += num;
	}
}

class SKBuffJiu : SKBuff
{
	public int attDownRate;
	int critUp;
	
	public SKBuffJiu(int id, int time, int attDownRate, int critUp)
		:base(id, time)
	{
		isDebuff = true;
		this.attDownRate = attDownRate;
		this.critUp = critUp;
	}
	
	public int GetAttDownRate()
	{
		return attDownRate;
	}
	
	public int GetCritUp()
	{
		return critUp;
	}
}

class SKBuffGuDuShu : SKBuff
{
	public int downRate;
	
	public SKBuffGuDuShu(int id, int time, int downRate)
		:base(id, time)
	{
		isDebuff = true;
		this.downRate = downRate;
	}
	
	public int GetHpDown(int hpMax)
	{
		// The same downRate percent is applied to max HP and to max SP.
		return hpMax * downRate / 100;
	}
	
	public int GetSpDown(int spMax)
	{
		return spMax * downRate / 100;
	}
}

class SKBuffXuRuo : SKBuff
{
	public int attDownRate;
	
	public SKBuffXuRuo(int id, int time, int attDownRate)
		:base(id, time)
	{
		isDebuff = true;
		this.attDownRate = attDownRate;
	}

	public int GetAttDownRate()
	{
		return attDownRate;
	}	
}

class SKBuffFengZhouShu : SKBuff
{
	public SKBuffFengZhouShu(int id, int time)
		:base(id, time)
	{
		isDebuff = true;
	}
}

class SKBuffDu : SKBuff
{
	public int damage;
	
	public SKBuffDu(int id, int time, int damage)
		:base(id, time)
	{
		isDebuff = true;
		this.damage = damage;
	}
	
	public int GetDamage(int curHp)
	{
		return Math.Max(curHp * damage / 100, 1);
	}
}

class SKBuffXianZhangShu : SKBuff
{
	public int getRate;
	public int returnRate;
	
	public SKBuffXianZhangShu(int id, int time, int getRate, int returnRate)
		:base(id, time)
	{
		this.getRate = getRate;
		this.returnRate = returnRate;
		// This buff cannot be removed.
		this.canRemove = false;
	}
	
	//获取转移伤害
	public int GetDamage(int damage)
	{
		// Two independent percentages of the same incoming damage: one is taken over and one is
		// sent back.
		return damage * getRate / 100;
	}
	
	//获得返射伤害
	public int GetReturnDamage(int damage)
	{
		return damage * returnRate / 100;
	}
}

class SKDefBuff
{
	/// <summary>
	/// Buff kind ids, numbered consecutively from 0 (DIAN_RAN) to 24 (SHI_XUE_ZHOU); inserting a
	/// name shifts every later value.
	/// </summary>
	public const int DIAN_RAN = 0;
	public const int MA_BI = DIAN_RAN + 1;
	public const int YUN_XUAN = MA_BI + 1;
	public const int PI_LAO = YUN_XUAN + 1;
	public const int BA_GUA_DUN = PI_LAO + 1;
	public const int FU_SU = BA_GUA_DUN + 1;
	public const int GANG_LEI_HU_TI = FU_SU + 1;
	public const int JIN_ZHONG_ZHAO = GANG_LEI_HU_TI + 1;
	public const int QI_XING_JIAN_ZHEN = JIN_ZHONG_ZHAO + 1;
	public const int EVDEVAN_SHA_SHU = QI_XING_JIAN_ZHEN + 1;
	public const int LIE_YANG_SHU = EVDEVAN_SHA_SHU + 1;
	public const int GU_WU = LIE_YANG_SHU + 1;
	public const int BING_DONG = GU_WU + 1;
	public const int XUE_ZHI_KUANG_BAO = BING_DONG + 1;
	public const int ZU_ZHOU_ZHI_SHANG = XUE_ZHI_KUANG_BAO + 1;
	public const int WU_LEI_HONG_DING = ZU_ZHOU_ZHI_SHANG + 1;
	public const int QI_QING_ZHOU = WU_LEI_HONG_DING + 1;
	public const int JIU = QI_QING_ZHOU + 1;
	public const int GU_DU_SHU = JIU + 1;
	public const int XU_RUO = GU_DU_SHU + 1;
	public const int FENG_ZHOU_SHU = XU_RUO + 1;
	public const int DU = FENG_ZHOU_SHU + 1;
	public const int XIAN_ZHANG_SHU = DU + 1;
	public const int SHI_MO_SHU = XIAN_ZHANG_SHU + 1;
	public const int SHI_XUE_ZHOU = SHI_MO_SHU + 1;
}
