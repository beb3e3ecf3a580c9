/// <summary> 残影术(按概率触发)
/// </summary>
class SkillCanYingShu : SKSkill
{
    /// <summary> 提高的概率 </summary>
    public const int EXPERT_RATE = 0;
    /// <summary> 提高的概率 </summary>
    public const int LEVEL_RATE = 0;

    public SkillCanYingShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        //专精增强
        if (expert_level >= 0)
        {
            // The expert bonus applies whenever expert_level is 0 or more, so only a negative
            // value skips it.
            rate += expert_data_s[EXPERT_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            // The level bonus starts at level 1; at level 0, rate stays as base.Init left it.
            rate += level_data_s[LEVEL_RATE];
        }
    }
}
