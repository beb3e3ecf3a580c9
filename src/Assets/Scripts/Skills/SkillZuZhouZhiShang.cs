/// <summary> 诅咒之伤(掉血Buff)
/// 专精增强的是掉血血量。
/// </summary>
class SkillZuZhouZhiShang : SKSkill
{
    /// <summary> 掉血血量 </summary>
    public const int SKILL_DAMAGE = 0;

    /// <summary> 掉血血量 </summary>
    public const int EXPERT_DAMAGE = 0;

    /// <summary> 掉血血量 </summary>
    public const int LEVEL_DAMAGE = 0;

    /// <summary> 掉血血量 </summary>
    public int damage;

    public SkillZuZhouZhiShang()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        // damage starts from its skill_data_s base, and both the expert and level bonuses add to
        // it; rate and sp stay as base.Init set them.
        damage = skill_data_s[SKILL_DAMAGE];
        buff_id = 14;

        //专精增强
        if (expert_level >= 0)
        {
            damage += expert_data_s[EXPERT_DAMAGE];
        }
        //等级增强
        if (level >= 1)
        {
            damage += level_data_s[LEVEL_DAMAGE];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_DAMAGE] = damage;
        // The raw sum is saved before conversion; CreateBuff uses the converted damage.
        damage = SKGameDefine.sRevertNum(damage);
    }

    public override SKBuff CreateBuff()
    {
        // No type is set and the class has no CanTrigger, so this code does not check for an
        // existing buff 14.
        return new SKBuffZuZhouZhiShang(buff_id, buff_time, damage);
    }
}
