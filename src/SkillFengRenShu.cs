/// <summary>
/// 烽刃术
/// </summary>
class SkillFengRenShu : SKSkill , IAttackUpRate
{
    public const int EXPERT_RATE = 0;
    public const int EXPERT_ATT = 1;
     
    public const int LEVEL_ATT = 0;
    public const int LEVEL_SP = 1;
 
    public SkillFengRenShu()
    {
    }

    /// <summary>
    /// Sets type 5 and, from level 1, adds the level_data entries to attack and SP cost before
    /// InitLater converts them. No buff is set, so buff_id stays -1.
    /// </summary>
    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 5;

        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            attPlus += expert_data_s[EXPERT_ATT];
        }

        if(level >= 1)
        {
            attPlus += level_data_s[LEVEL_ATT];
            sp += level_data_s[LEVEL_SP];
        }
    }


    /// <summary>
    /// Attack bonus as a percentage over 100, read after InitLater; an attPlus of 150 gives 50.
    /// </summary>
    public int GetAttUpRate()
    {
        return attPlus - 100;
    }
}
