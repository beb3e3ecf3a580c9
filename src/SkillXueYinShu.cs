/// <summary>
/// 血隐术
/// </summary>
class SkillXueYinShu : SKSkill , IAttackUpRate
{
    public const int SKILL_RECOVER_RATE = 0;

    public const int EXPERT_RATE = 0;
    public const int EXPERT_RECOVER_RATE = 1;
     
    public const int LEVEL_ATT = 0;

    /// <summary>
    /// Percent of dealt damage that GetRecover returns; levels raise only attack, not this rate.
    /// </summary>
    public int recoverRate;

    public SkillXueYinShu()
    {
    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);
        
        type = 3;
        recoverRate = skill_data_s[SKILL_RECOVER_RATE];

        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            recoverRate += expert_data_s[EXPERT_RECOVER_RATE];
        }

        if (level >= 1)
        {
            attPlus += level_data_s[LEVEL_ATT];
        }
    }

    /// <summary>
    /// Stores the recover rate for the text before converting it.
    /// </summary>
    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_RECOVER_RATE] = recoverRate;
        recoverRate = SKGameDefine.sRevertNum(recoverRate);
    }

    public int GetAttUpRate()
    {
        return attPlus - 100;
    }

    /// <summary>
    /// damage 800 with a rate of 15 gives 120, rounded down.
    /// </summary>
    public int GetRecover(int damage)
    {
        return damage * recoverRate / 100;
    }
}
