/// <summary>
/// 虚魔术
/// </summary>
class SkillXuMoShu : SKSkill , IAttackUpRate
{
    public const int SKILL_SP_DOWN_RATE = 0;

    public const int EXPERT_RATE = 0;
    public const int EXPERT_ATT = 1;
     
    public const int LEVEL_ATT = 0;
    public const int LEVEL_SP = 1;
    public const int LEVEL_SP_DOWN_RATE = 2;

    /// <summary>
    /// Percent of an SP maximum that GetSPDown takes; from level 1 the third level_data entry adds
    /// to it.
    /// </summary>
    public int spDownRate;
    
    public SkillXuMoShu()
    {
    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);
        
        type = 3;
        spDownRate = skill_data_s[SKILL_SP_DOWN_RATE];

        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            attPlus += expert_data_s[EXPERT_ATT];
        }

        if (level >= 1)
        {
            attPlus += level_data_s[LEVEL_ATT];
            sp += level_data_s[LEVEL_SP];
            spDownRate += level_data_s[LEVEL_SP_DOWN_RATE];
        }
    }

    /// <summary>
    /// Keeps the level-adjusted rate in skill_data_s for the description, then converts the field.
    /// </summary>
    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_SP_DOWN_RATE] = spDownRate;
        spDownRate = SKGameDefine.sRevertNum(spDownRate);
    }

    public int GetAttUpRate()
    {
        return attPlus - 100;
    }

    /// <summary>
    /// spMax 200 with a rate of 25 gives 50; integer division drops any fraction.
    /// </summary>
    public int GetSPDown(int spMax)
    {
        return spMax * spDownRate / 100;
    }
}
