/// <summary>
/// 闪电术
/// </summary>
class SkillShanDianShu:SKSkill,IAttackUpRate
{
    public const int EXPERT_RATE = 0;
    public const int EXPERT_ATT = 1;
    public const int LEVEL_ATT = 0;
    public const int LEVEL_BUFF_TIME = 1;
    public const int LEVEL_SP = 2;

    public SkillShanDianShu()
    {
       
    }
    /// <summary>
    /// Like SkillPiLiZhang, except that level bonuses also lengthen buff_time, so the second
    /// level_data entry is a duration in data form.
    /// </summary>
    public override void Init(int id,int level,int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 5;
        buff_id = 1;
        buff_time = buff_data_s[0];

        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            attPlus += expert_data_s[EXPERT_ATT];
        }

        if (level >= 1)
        {
            attPlus += level_data_s[LEVEL_ATT];
            buff_time += level_data_s[LEVEL_BUFF_TIME];
            sp += level_data_s[LEVEL_SP];
        }
    }

    /// <summary>
    /// Stores the level-extended duration for the text before InitTime converts buff_time.
    /// </summary>
    public override void InitLater()
    {
        base.InitLater();
        buff_data_s[0] = buff_time;
    }

    public override SKBuff CreateBuff()
    {
        return new SKBuffMaBi(buff_id, buff_time);
    }

    /// <summary>
    /// attPlus 140 gives 40.
    /// </summary>
    public int GetAttUpRate()
    {
        return attPlus - 100;
    }
}
