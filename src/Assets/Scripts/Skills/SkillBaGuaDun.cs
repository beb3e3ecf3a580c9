/*
 * Configures a self-buff skill. Init adds the expert and level bonuses to the trigger rate.
 * CreateBuff makes a plain SKBuff carrying buff_id and buff_time. CanTrigger returns false when
 * the caster's buff dictionary already has buff_id as a key; a null dictionary counts as no match.
 */
using System.Collections.Generic;

/// <summary> 八卦盾(自身Buff)
/// 自身已有本技能效果Buff时不触发。
/// </summary>
class SkillBaGuaDun : SKSkill, ICheckBuff
{
    /// <summary> 提高的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 提高的概率 </summary>
    public const int LEVEL_RATE = 0;

    public SkillBaGuaDun()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);
        type = 5;
        buff_id = 4;
        //专精增强
        if (expert_level >= 0)
        {
            // An expert_level of 0 already earns this bonus; only a negative value skips it.
            rate += expert_data_s[EXPERT_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            rate += level_data_s[LEVEL_RATE];
        }
    }

    public override SKBuff CreateBuff()
    {
        return new SKBuff(buff_id, buff_time);
    }

    public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
    {
        if (selfBuffList != null && selfBuffList.ContainsKey(buff_id))
        {
            return false;
        }
        return true;
    }
}
