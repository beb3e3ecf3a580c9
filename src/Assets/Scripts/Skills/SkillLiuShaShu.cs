/*
 * Builds a limited-use slowing debuff for the opponent. Init sums speedRatio, count and buff_time
 * from the base, expert and level data. InitLater saves those raw sums and converts speedRatio and
 * count with SKGameDefine.sRevertNum. Each CreateBuff spends one use and passes the converted
 * ratio to SKBuffLiuShaShu. CanPlay refuses once count is zero or below, Reset refills it from the
 * saved sum, and CanTrigger checks buff_id in the opponent's dictionary, with null meaning no
 * match.
 */
using System.Collections.Generic;
/// <summary> 流沙术(减速)
/// 有使用次数限制，对方已有本技能效果Buff时不触发。
/// </summary>
class SkillLiuShaShu : SKSkill, ICheckBuff
{
    /// <summary> 减速比例 </summary>
    public const int SKILL_SPEED_RATIO = 0;
    /// <summary> 执行次数 </summary>
    public const int SKILL_COUNT = 1;

    /// <summary> 增加的触发概率 </summary>
    public const int EXPERT_RATE = 0;
    /// <summary> 增加的持续时间 </summary>
    public const int EXPERT_BUFF_TIME = 1;

    /// <summary> 增加的减速比例 </summary>
    public const int LEVEL_SPEED_RATIO = 0;
    /// <summary> 增加的持续时间 </summary>
    public const int LEVEL_BUFF_TIME = 1;
    /// <summary> 增加的气量消耗 </summary>
    public const int LEVEL_SP = 2;

    /// <summary> 实际减速比例 </summary>
    public int speedRatio;
    /// <summary> 执行次数 </summary>
    public int count;

    public SkillLiuShaShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 2;
        speedRatio = skill_data_s[SKILL_SPEED_RATIO];
        count = skill_data_s[SKILL_COUNT];
        buff_id = 9;
        buff_time = buff_data_s[0];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            // Expert raises the trigger rate and the duration but not the slow ratio.
            buff_time += expert_data_s[EXPERT_BUFF_TIME];
        }
        //等级增强
        if (level >= 1)
        {
            speedRatio += level_data_s[LEVEL_SPEED_RATIO];
            buff_time += level_data_s[LEVEL_BUFF_TIME];
            // Level raises the ratio, the duration and the sp cost, using three separate indexes.
            sp += level_data_s[LEVEL_SP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_SPEED_RATIO] = speedRatio;
        skill_data_s[SKILL_COUNT] = count;
        speedRatio = SKGameDefine.sRevertNum(speedRatio);
        count = SKGameDefine.sRevertNum(count);
        // Saved after the two conversions above; buff_time itself is never converted here.
        buff_data_s[0] = buff_time;
    }

    public override SKBuff CreateBuff()
    {
        // Spends a use before building the buff. With count 1, one call drops it to 0 and the next
        // CanPlay fails until Reset.
        count--;
        return new SKBuffLiuShaShu(buff_id, buff_time, speedRatio);
    }

    public override bool CanPlay(int heroSp)
    {
        // The base check runs first and short-circuits; a spent count blocks play even when the
        // base check passes.
        if (!base.CanPlay(heroSp) || count <= 0)
        {
            return false;
        }

        return true;
    }

    public override void Reset()
    {
        base.Reset();
        // Rebuilds count from the raw sum saved in InitLater, using the same conversion.
        count = SKGameDefine.sRevertNum(skill_data_s[SKILL_COUNT]);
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
