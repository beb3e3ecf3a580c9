/// <summary> 反击(提升攻击)
/// </summary>
class SkillFanJi : SKSkill, IAttackUpRate
{
    /// <summary> 提高的概率 </summary>
    public const int EXPERT_RATE = 0;
    /// <summary> 提高的攻击加成 </summary>
    public const int EXPERT_ATT = 1;

    /// <summary> 提高的攻击加成 </summary>
    public const int LEVEL_ATT = 0;
    /// <summary> 提高的气量消耗 </summary>
    public const int LEVEL_SP = 1;


    public SkillFanJi()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 4;

        if (expert_level >= 0)
        {
            rate += expert_data_s[0];
            // Literal indexes stand for the constants: 0 is EXPERT_RATE and 1 is EXPERT_ATT.
            attPlus += expert_data_s[1];
        }
        if (level >= 1)
        {
            attPlus += level_data_s[0];
            sp += level_data_s[1];
        }
    }

    public int GetAttUpRate()
    {
        // Gives the bonus above a baseline of 100. An attPlus of 130 returns 30, 100 returns 0,
        // and anything below 100 gives a negative result.
        return attPlus - 100;
    }
}
