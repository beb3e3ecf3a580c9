/// <summary> 五雷轰顶(雷击伤害Buff)
/// 专精增强的是执行概率。
/// </summary>
class SkillWuLeiHongDing : SKSkill
{
    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 增加的伤害 </summary>
    public const int LEVEL_DAMAGE = 0;
    /// <summary> 增加的气量消耗 </summary>
    public const int LEVEL_SP = 1;

    /// <summary> 伤害 </summary>
    public int damage;

    public SkillWuLeiHongDing()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);
        buff_id = 15;
        // No type is set here, so the cast type stays as base.Init left it; damage starts from
        // skill_data_s[0].
        damage = skill_data_s[0];
        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            damage += level_data_s[LEVEL_DAMAGE];
            // Level raises the damage and the sp cost together, from separate indexes.
            sp += level_data_s[LEVEL_SP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[0] = damage;
        // Save the raw damage first; CreateBuff passes on the converted value.
        damage = SKGameDefine.sRevertNum(damage);
    }

    public override SKBuff CreateBuff()
    {
        // The class has no ICheckBuff, so this code does not block a cast because of an existing
        // buff 15.
        return new SKBuffWuLeiHongDing(buff_id, buff_time, damage);
    }
}
