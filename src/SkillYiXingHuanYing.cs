/// <summary>
/// 一刑幻影
/// </summary>
class SkillYiXingHuanYing : SKSkill
{
    public const int SKILL_ATT_COUNT = 0;
    public const int SKILL_ATT_RATE = 1;

    public const int EXPERT_RATE = 0;
     
    public const int LEVEL_ATT_RATE = 0;
    public const int LEVEL_SP = 1;

    /// <summary>
    /// Read from the second skill_data entry and raised by the first level_data entry; GetAttRate
    /// returns it after the InitLater conversion.
    /// </summary>
    public int attRate;
    
    public SkillYiXingHuanYing()
    {
    }

    /// <summary>
    /// Type 2 with no buff; levels add to attRate and SP cost, not to attPlus.
    /// </summary>
    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);
        
        type = 2;
        attRate = skill_data_s[SKILL_ATT_RATE];

        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
        }

        if (level >= 1)
        {
            attRate += level_data_s[LEVEL_ATT_RATE];
            sp += level_data_s[LEVEL_SP];
        }
    }

    /// <summary>
    /// The adjusted attRate goes back into skill_data_s so the description shows it.
    /// </summary>
    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_ATT_RATE] = attRate;
        attRate = SKGameDefine.sRevertNum(attRate);
    }

    public int GetAttRate()
    {
        return attRate;
    }
}
