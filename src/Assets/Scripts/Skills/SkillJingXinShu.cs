/*
 * Builds a skill that fires only while the caster carries a debuff. Init adds the expert bonus to
 * rate and the level bonuses to rate and sp cost, using literal indexes that match the constants.
 * CanTrigger scans only the caster's buffs and ignores the opponent's dictionary entirely.
 */
using System.Collections.Generic;
/// <summary> 镜心术(自身有Debuff时触发)
/// </summary>
class SkillJingXinShu : SKSkill, ICheckBuff
{
    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 增加的概率 </summary>
    public const int LEVEL_RATE = 0;
    /// <summary> 增加的气量消耗 </summary>
    public const int LEVEL_SP = 1;

    public SkillJingXinShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 2;

        if (expert_level >= 0)
        {
            rate += expert_data_s[0];
        }
        if (level >= 1)
        {
            rate += level_data_s[0];
            sp += level_data_s[1];
        }
    }

    #region 接口方法
    //没有Buff判断为false，有Buff检测Debuff列表，如果没有Debuff也不会触发技能。
    public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
    {
        if (selfBuffList.Count == 0)
        {
            return false;
        }
        foreach (var item in selfBuffList)
        {
            // One debuff is enough; the loop stops at the first match, however many buffs follow.
            if (item.Value.isDebuff)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
