/*
 * Configures a poison debuff for the opponent. Init takes damage from skill_data_s[0] plus the
 * level data and adds the expert bonus to rate. InitLater saves the raw damage and converts it
 * with SKGameDefine.sRevertNum, and CreateBuff passes the converted damage into SKBuffDu.
 * CanTrigger checks buff_id in the opponent's dictionary and allows the cast when that dictionary
 * is null.
 */
using System.Collections.Generic;
/// <summary> 巫毒术(中毒掉血)
/// 专精增强的是触发概率，等级增强的是掉血量；对方已有本技能效果Buff时不触发。
/// </summary>
class SkillWuDuShu : SKSkill, ICheckBuff
{
    /// <summary> 掉血量 </summary>
    public int damage;

    public SkillWuDuShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 5;
        buff_id = 21;
        damage = skill_data_s[0];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[0];
        }
        //等级增强
        if (level >= 1)
        {
            damage += level_data_s[0];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[0] = damage;
        damage = SKGameDefine.sRevertNum(damage);
    }

    public override SKBuff CreateBuff()
    {
        return new SKBuffDu(buff_id, buff_time, damage);
    }

    public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
    {
        if (opBuffList != null && opBuffList.ContainsKey(buff_id))
        {
            return false;
        }
        return true;
    }
}
