/// <summary> 血之狂暴(提升攻击、掉血的Buff)
/// 专精增强的是攻击力提升。
/// </summary>
class SkillXueZhiKuangBao : SKSkill
{
    /// <summary> 减弱的debuff持续时间 </summary>
    public const int SKILL_DEBUFF_DOWN_RATE = 0;
    /// <summary> 掉血 </summary>
    public const int SKILL_HP_LOSE = 1;
    /// <summary> 攻击力提升 </summary>
    public const int SKILL_ATT_UP = 2;

    /// <summary> 增加的攻击力提升 </summary>
    public const int EXPERT_ATT_UP = 0;

    /// <summary> 减弱的debuff持续时间 </summary>
    public const int LEVEL_DEBUFF_DOWN_RATE = 0;
    /// <summary> 增加的攻击力提升 </summary>
    public const int LEVEL_ATT_UP = 1;

    /// <summary> 减弱的debuff持续时间 </summary>
    public int debuffDownRate;
    /// <summary> 掉血 </summary>
    public int hpLose;
    /// <summary> 攻击力提升 </summary>
    public int attUpRate;

    public SkillXueZhiKuangBao()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 0;
        buff_id = 13;
        debuffDownRate = skill_data_s[SKILL_DEBUFF_DOWN_RATE];
        hpLose = skill_data_s[SKILL_HP_LOSE];
        // Three values start from skill_data_s. hpLose gets no expert or level bonus, so it always
        // equals its base value.
        attUpRate = skill_data_s[SKILL_ATT_UP];

        //专精增强
        if (expert_level >= 0)
        {
            // Expert raises only the attack gain; rate and sp are left unchanged.
            attUpRate += expert_data_s[EXPERT_ATT_UP];
        }
        //等级增强
        if (level >= 1)
        {
            debuffDownRate += level_data_s[LEVEL_DEBUFF_DOWN_RATE];
            // Level adds to both debuffDownRate and attUpRate, each from its own index.
            attUpRate += level_data_s[LEVEL_ATT_UP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_DEBUFF_DOWN_RATE] = debuffDownRate;
        skill_data_s[SKILL_HP_LOSE] = hpLose;
        // All three raw values are saved before any is converted, so skill_data_s keeps the
        // unconverted sums.
        skill_data_s[SKILL_ATT_UP] = attUpRate;

        debuffDownRate = SKGameDefine.sRevertNum(debuffDownRate);
        hpLose = SKGameDefine.sRevertNum(hpLose);
        attUpRate = SKGameDefine.sRevertNum(attUpRate);
    }

    public override SKBuff CreateBuff()
    {
        // Passes all three converted values with buff_time, which this class leaves as base.Init
        // set it; the class has no trigger check of its own.
        return new SKBuffXueZhiKuangBao(buff_id, buff_time, debuffDownRate, hpLose, attUpRate);
    }
}
