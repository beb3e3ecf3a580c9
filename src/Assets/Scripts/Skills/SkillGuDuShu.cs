/*
 * Builds a slowing debuff aimed at the opponent. Init builds downRate from its skill_data_s base
 * plus the expert and level bonuses. InitLater saves that raw sum and converts the field with
 * SKGameDefine.sRevertNum, and CreateBuff passes the converted value into SKBuffGuDuShu.
 * CanTrigger looks up buff_id in the opponent's dictionary, and a null dictionary allows the cast.
 */
using System.Collections.Generic;
/// <summary> 蛊毒术(减速Buff)
/// 对方已有本技能效果Buff时不触发。
/// </summary>
class SkillGuDuShu : SKSkill, ICheckBuff
{
    /// <summary> 减速比例 </summary>
    public const int SKILL_DOWN_RATE = 0;

    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;
    /// <summary> 增加的减速比例 </summary>
    public const int EXPERT_DOWN_RATE = 1;

    /// <summary> 增加的减速比例 </summary>
    public const int LEVEL_DOWN_RATE = 0;
    /// <summary> 增加的气量消耗 </summary>
    public const int LEVEL_SP = 1;

    /// <summary> 实际减速比例 </summary>
    public int downRate;

    public SkillGuDuShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 5;
        buff_id = 18;
        downRate = skill_data_s[SKILL_DOWN_RATE];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            // Expert raises both the trigger rate and the slow ratio, each from its own index.
            downRate += expert_data_s[EXPERT_DOWN_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            downRate += level_data_s[LEVEL_DOWN_RATE];
            sp += level_data_s[LEVEL_SP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_DOWN_RATE] = downRate;
        // Conversion runs after the save, so skill_data_s keeps the raw sum and downRate holds the
        // converted value that CreateBuff uses.
        downRate = SKGameDefine.sRevertNum(downRate);
    }

    public override SKBuff CreateBuff()
    {
        return new SKBuffGuDuShu(buff_id, buff_time, downRate);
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
