/*
 * Builds a debuff aimed at the opponent. Init starts buff_time from buff_data_s[0], adds the
 * expert bonus to rate, and adds the level bonuses to duration and sp cost. InitLater writes the
 * final duration back, CreateBuff wraps it in an SKBuffFengZhouShu, and CanTrigger looks buff_id
 * up in the opponent's dictionary, treating a null dictionary as no match.
 */
using System.Collections.Generic;
/// <summary> 封咒术(Debuff)
/// 专精增强的是触发概率；等级提高持续时间和气量消耗。
/// </summary>
class SkillFengZhouShu : SKSkill, ICheckBuff
{
    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 增加的持续时间 </summary>
    public const int LEVEL_BUFF_TIME = 0;
    /// <summary> 增加的气量消耗 </summary>
    public const int LEVEL_SP = 1;


    public SkillFengZhouShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 3;
        buff_id = 20;
        buff_time = buff_data_s[0];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            buff_time += level_data_s[LEVEL_BUFF_TIME];
            sp += level_data_s[LEVEL_SP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        // Stores the summed duration, so later reads of buff_data_s[0] see the boosted value
        // rather than the base one.
        buff_data_s[0] = buff_time;
    }

    public override SKBuff CreateBuff()
    {
        return new SKBuffFengZhouShu(buff_id, buff_time);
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
