/// <summary> 涅槃术(按体力上限回复体力)
/// 触发概率随时间和召唤怪物的数量降低；专精和等级都提高体力恢复比例。
/// </summary>
class SkillNiePan : SKSkill
{
    /// <summary> 体力恢复比例 </summary>
    public const int SKILL_HP_RATE = 0;
    /// <summary> 概率下降的时间单位 </summary>
    public const int SKILL_RATE_DOWN_TIME = 1;
    /// <summary> 体力恢复几率下降 </summary>
    public const int SKILL_RATE_DOWN = 2;

    /// <summary> 增加的体力恢复比例 </summary>
    public const int EXPERT_HP_RATE = 0;

    /// <summary> 增加的体力恢复比例 </summary>
    public const int LEVEL_HP_RATE = 0;

    /// <summary> 体力恢复比例 </summary>
    public int hpRate;
    /// <summary> 概率下降的时间单位 </summary>
    public int rateDownTime;
    /// <summary> 体力恢复几率下降 </summary>
    public int rateDown;
    /// <summary>召唤怪物后减少的概率</summary>
    private int SKILL_NP_RATE_DOWN;
    //召唤怪物的数量
    private int spawnCount;

    public SkillNiePan()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        hpRate = skill_data_s[SKILL_HP_RATE];
        rateDownTime = skill_data_s[SKILL_RATE_DOWN_TIME];
        // All three values start from skill_data_s; only hpRate gets expert and level bonuses.
        rateDown = skill_data_s[SKILL_RATE_DOWN];

        //专精增强涅槃比例
        if (expert_level >= 0)
        {
            hpRate += expert_data_s[EXPERT_HP_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            hpRate += level_data_s[LEVEL_HP_RATE];
        }

        // Looked up by key in the static values table; UpdateRate multiplies it by spawnCount.
        SKILL_NP_RATE_DOWN = KGameData.sJsObjData_GameStaticValues["SKILL_NP_RATE_DOWN"].toInt();
        spawnCount = 0;
    }

    public override void InitLater()
    {
        base.InitLater();

        skill_data_s[SKILL_HP_RATE] = hpRate;
        skill_data_s[SKILL_RATE_DOWN_TIME] = rateDownTime;
        skill_data_s[SKILL_RATE_DOWN] = rateDown;

        hpRate = SKGameDefine.sRevertNum(hpRate);
        rateDown = SKGameDefine.sRevertNum(rateDown);
        // rateDownTime goes through sScaleDataToTime rather than sRevertNum; UpdateRate divides by
        // it.
        rateDownTime = SKGameDefine.sScaleDataToTime(rateDownTime);
    }

    public int GetHp(int hpMax)
    {
        // The heal scales with max HP: hpMax 1000 with hpRate 30 gives 300. Multiplying first
        // means the result truncates only once.
        return hpMax * hpRate / 100;
    }

    public void UpdateRate(int time)
    {
        // Recomputes rate from the base value _rate on each call instead of subtracting from the
        // current rate, so repeated calls do not compound. Example: _rate 50, rateDown 5,
        // rateDownTime 10, time 25 and two spawns with a penalty of 3 give 50 - 125/10 - 6 = 50 -
        // 12 - 6 = 32. Integer division truncates, and a rateDownTime of 0 throws
        // DivideByZeroException.
        rate = _rate - rateDown * time / rateDownTime - spawnCount * SKILL_NP_RATE_DOWN;
    }

    public override void Reset()
    {
        base.Reset();
        // Clearing spawnCount changes rate only at the next UpdateRate call.
        spawnCount = 0;
    }

    public void AddSpawnCount()
    {
        // Only counts the spawn; rate is lowered when UpdateRate next runs.
        spawnCount++;
    }
}
