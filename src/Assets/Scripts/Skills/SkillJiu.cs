/// <summary> 酒(降攻击、增暴击Buff)
/// 专精等级提高的是减攻击比例；等级提高减攻击比例和增暴击比例。
/// </summary>
class SkillJiu : SKSkill
{
    /// <summary> 减攻击 </summary>
    public const int SKILL_ATT_DOWN = 0;
    /// <summary> 增暴击比例 </summary>
    public const int SKILL_CRIT_UP = 1;

    /// <summary> 减攻击 </summary>
    public const int EXPERT_ATT_DOWN = 0;

    /// <summary> 提高的减攻击 </summary>
    public const int LEVEL_ATT_DOWN = 0;
    /// <summary> 增暴击比例 </summary>
    public const int LEVEL_CRIT_UP = 1;

    /// <summary> 减攻击 </summary>
    public int attDownRate;
    /// <summary> 增暴击比例 </summary>
    public int critUp;

    public SkillJiu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        // Type 0 with buff id 17. The class has no CanTrigger, so this code does not check for an
        // existing buff of this id.
        type = 0;
        buff_id = 17;
        // Both effect values start from skill_data_s. Expert raises only the attack reduction,
        // while level raises both values.
        attDownRate = skill_data_s[SKILL_ATT_DOWN];
        critUp = skill_data_s[SKILL_CRIT_UP];

        //专精增强
        if (expert_level >= 0)
        {
            attDownRate += expert_data_s[EXPERT_ATT_DOWN];
        }
        //等级增强
        if (level >= 1)
        {
            attDownRate += level_data_s[LEVEL_ATT_DOWN];
            critUp += level_data_s[LEVEL_CRIT_UP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        // Raw sums go back into skill_data_s before conversion, so the array keeps the unconverted
        // values.
        skill_data_s[SKILL_ATT_DOWN] = attDownRate;
        skill_data_s[SKILL_CRIT_UP] = critUp;
        attDownRate = SKGameDefine.sRevertNum(attDownRate);
        critUp = SKGameDefine.sRevertNum(critUp);
    }
    public override SKBuff CreateBuff()
    {
        // Passes the converted attack reduction and crit values; called before InitLater, it would
        // pass the raw sums instead.
        return new SKBuffJiu(buff_id, buff_time, attDownRate, critUp);
    }
}
