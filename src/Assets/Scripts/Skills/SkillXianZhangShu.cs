/// <summary> 献掌术(加气与返气Buff)
/// </summary>
class SkillXianZhangShu : SKSkill
{
    /// <summary> 加气比例 </summary>
    public const int SKILL_GET_RATE = 0;
    /// <summary> 返气比例 </summary>
    public const int SKILL_RETURN_RATE = 1;

    /// <summary> 增加的触发概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 提高的加气比例 </summary>
    public const int LEVEL_GET_RATE = 0;
    /// <summary> 提高的返气比例 </summary>
    public const int LEVEL_RETURN_RATE = 1;

    /// <summary> 加气比例 </summary>
    public int getRate;
    /// <summary> 返气比例 </summary>
    public int returnRate;

    public SkillXianZhangShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        // No type is set, so the cast type is whatever base.Init assigned.
        buff_id = 22;
        getRate = skill_data_s[SKILL_GET_RATE];
        // Two separate ratios start from skill_data_s. Level raises both, and expert raises only
        // the trigger rate.
        returnRate = skill_data_s[SKILL_RETURN_RATE];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            getRate += level_data_s[LEVEL_GET_RATE];
            // Level adds no sp cost for this skill.
            returnRate += level_data_s[LEVEL_RETURN_RATE];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_GET_RATE] = getRate;
        // Both raw sums are saved before either field is converted, so skill_data_s keeps
        // unconverted values.
        skill_data_s[SKILL_RETURN_RATE] = returnRate;
        getRate = SKGameDefine.sRevertNum(getRate);
        returnRate = SKGameDefine.sRevertNum(returnRate);
    }

    public override SKBuff CreateBuff()
    {
        // Passes both converted ratios; called before InitLater, it would pass the raw sums
        // instead.
        return new SKBuffXianZhangShu(buff_id, buff_time, getRate, returnRate);
    }
}
