/*
 * Configures a freezing debuff for the opponent. Init reads the damage ratio, then adds the expert
 * bonus to rate and the level bonuses to the ratio and sp cost. InitLater saves the raw ratio and
 * converts damageRate with SKGameDefine.sRevertNum, for CreateBuff to pass into SKBuffBingDong.
 * CanTrigger checks buff_id in the opponent's dictionary, and a null dictionary allows the cast.
 */
using System.Collections.Generic;
/// <summary> 霜冻术(冰冻Buff)
/// 对方已有本技能效果Buff时不触发。
/// </summary>
class SkillShuangDongShu : SKSkill, ICheckBuff
{
    /// <summary> 伤害比例 </summary>
    public const int SKILL_DAMAGE_RATE = 0;

    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 伤害比例 </summary>
    public const int LEVEL_DAMAGE_RATE = 0;
    /// <summary> 增加的气量消耗 </summary>
    public const int LEVEL_SP = 1;

    /// <summary> 伤害比例 </summary>
    public int damageRate;

    public SkillShuangDongShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 3;
        damageRate = skill_data_s[SKILL_DAMAGE_RATE];
        buff_id = 12;

        //专精增强
        if (expert_level >= 0)
        {
            // Expert raises only the trigger chance; the damage ratio grows with level alone.
            rate += expert_data_s[EXPERT_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            damageRate += level_data_s[LEVEL_DAMAGE_RATE];
            sp += level_data_s[LEVEL_SP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_DAMAGE_RATE] = damageRate;
        damageRate = SKGameDefine.sRevertNum(damageRate);
    }

    public override SKBuff CreateBuff()
    {
        // buff_time is not set in this class, so the duration is whatever base.Init assigned.
        return new SKBuffBingDong(buff_id, buff_time, damageRate);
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
