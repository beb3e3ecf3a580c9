/// <summary> 警棍夹(按比例计算伤害)
/// </summary>
class SkillJingJiJia : SKSkill
{
    /// <summary> 伤害比例 </summary>
    public const int SKILL_DAMAGE_RATE = 0;
    /// <summary> 增加的伤害比例 </summary>
    public const int EXPERT_DAMAGE_RATE = 0;
    /// <summary> 增加的伤害比例 </summary>
    public const int LEVEL_DAMAGE_RATE = 0;

    /// <summary> 实际的伤害比例 </summary>
    public int damageRate;

    public SkillJingJiJia()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        // This skill sets no buff; its effect is the damageRate that GetDamage applies.
        damageRate = skill_data_s[SKILL_DAMAGE_RATE];
        //专精增强
        if (expert_level >= 0)
        {
            damageRate += expert_data_s[EXPERT_DAMAGE_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            damageRate += level_data_s[LEVEL_DAMAGE_RATE];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_DAMAGE_RATE] = damageRate;
        // GetDamage reads the converted value, so it gives the intended result only after
        // InitLater; skill_data_s keeps the raw sum.
        damageRate = SKGameDefine.sRevertNum(damageRate);
    }

    //计算技能增强后的伤害
    public int GetDamage(int damage)
    {
        // Multiplies before dividing, so integer division truncates only once. Damage 250 with
        // damageRate 120 gives 30000 / 100 = 300, and damage 99 with rate 150 gives 148.
        return damage * damageRate / 100;
    }
}
