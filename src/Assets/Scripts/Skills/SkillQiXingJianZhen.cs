/// <summary> 七星剑阵(Buff技能)
/// 有使用次数限制。
/// </summary>
class SkillQiXingJianZhen : SKSkill
{
    /// <summary> 禁止减速概率 </summary>
    public const int SKILL_RATE_UP = 0;
    /// <summary> 执行次数 </summary>
    public const int SKILL_COUNT = 1;

    /// <summary> 增加的触发概率 </summary>
    public const int EXPERT_RATE = 0;
    /// <summary> 提高的禁速概率 </summary>
    public const int EXPERT_RATE_UP = 1;

    /// <summary> 增加的持续时间 </summary>
    public const int LEVEL_BUFF_TIME = 0;
    /// <summary> 增加的气量消耗 </summary>
    public const int LEVEL_SP = 1;
    /// <summary> 提高的禁速概率 </summary>
    public const int LEVEL_RATE_UP = 2;

    /// <summary> 禁速概率提高比例 </summary>
    public int rateUp;
    /// <summary> 执行次数 </summary>
    public int count;
    /// <summary> 伤害值 </summary>
    public int hpDown;

    public SkillQiXingJianZhen()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 2;
        // hpDown comes from the static values table, not from skill data, so the expert and level
        // bonuses never change it and InitLater neither saves nor converts it.
        hpDown = KGameData.sJsObjData_GameStaticValues["SKILL_SEVENSTAR_DAMAGE"].toInt();
        rateUp = skill_data_s[SKILL_RATE_UP];
        count = skill_data_s[SKILL_COUNT];
        buff_id = 8;
        buff_time = buff_data_s[0];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            // rateUp gets bonuses from both the expert and the level data, each on its own index.
            rateUp += expert_data_s[EXPERT_RATE_UP];
        }
        //等级增强
        if (level >= 1)
        {
            buff_time += level_data_s[LEVEL_BUFF_TIME];
            sp += level_data_s[LEVEL_SP];
            rateUp += level_data_s[LEVEL_RATE_UP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_RATE_UP] = rateUp;
        skill_data_s[SKILL_COUNT] = count;
        rateUp = SKGameDefine.sRevertNum(rateUp);
        // Raw rateUp and count are saved above before conversion, so skill_data_s keeps the sums
        // for Reset.
        count = SKGameDefine.sRevertNum(count);
        buff_data_s[0] = buff_time;
    }

    public override SKBuff CreateBuff()
    {
        count--;
        // Spends one use, then hands the converted rateUp and the unconverted hpDown to the buff.
        return new SKBuffQiXinJianZhen(buff_id, buff_time, rateUp, hpDown);
    }

    public override bool CanPlay(int heroSp)
    {
        // The base check runs first. A zero or negative count blocks play even when it passes,
        // which also covers a count pushed below zero by extra CreateBuff calls.
        if (!base.CanPlay(heroSp) || count <= 0)
        {
            return false;
        }

        return true;
    }

    public override void Reset()
    {
        base.Reset();
        // Refills uses from the saved raw count; rateUp keeps its converted value.
        count = SKGameDefine.sRevertNum(skill_data_s[SKILL_COUNT]);
    }

}
