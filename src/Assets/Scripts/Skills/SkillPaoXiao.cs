/*
 * Builds a limited-use stun skill that fires only while the caster carries a debuff. Init reads
 * the use count and base duration, then adds the expert bonus to rate and the level bonuses to
 * duration and sp cost. InitLater saves the raw count and duration and converts count with
 * SKGameDefine.sRevertNum. CreateBuff spends one use and returns an SKBuffYunXuan, CanPlay refuses
 * at zero uses, Reset refills from the saved count, and CanTrigger checks only the caster's own
 * buffs.
 */
using System.Collections.Generic;

/// <summary> 咆哮 [眩晕Buff]
/// 有使用次数限制，自身带有Debuff时才会触发。
/// </summary>
class SkillPaoXiao : SKSkill, ICheckBuff
{
    /// <summary> 使用次数 </summary>
    public int count;

    /// <summary> 使用次数 </summary>
    public const int SKILL_COUNT = 0;

    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 增加的持续时间 </summary>
    public const int LEVEL_BUFF_TIME = 0;
    /// <summary> 增加的气量消耗 </summary>
    public const int LEVEL_SP = 1;


    public SkillPaoXiao()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 1;
        count = skill_data_s[SKILL_COUNT];
        buff_id = 2;
        buff_time = buff_data_s[0];

        if (expert_level >= 0)
        {
            rate += expert_data_s[0];
        }
        if (level >= 1)
        {
            // Literal indexes match LEVEL_BUFF_TIME and LEVEL_SP.
            buff_time += level_data_s[0];
            sp += level_data_s[1];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_COUNT] = count;
        count = SKGameDefine.sRevertNum(count);
        buff_data_s[0] = buff_time;
    }

    public override SKBuff CreateBuff()
    {
        // Spends one use per stun created; CanPlay stops further casts once this reaches 0 or
        // below.
        count--;
        return new SKBuffYunXuan(buff_id, buff_time);
    }

    public override bool CanPlay(int heroSp)
    {
        // The base check runs first; the use limit is checked only when it passes.
        if (!base.CanPlay(heroSp) || count <= 0)
        {
            return false;
        }

        return true;
    }

    public override void Reset()
    {
        base.Reset();
        // Refills from the raw count InitLater saved, converted the same way as in InitLater.
        count = SKGameDefine.sRevertNum(skill_data_s[SKILL_COUNT]);
    }

    //---------------------------------接口函数---------------------------------
    //没有Buff判断为false，有Buff检测Debuff列表，如果没有Debuff也不会触发技能。
    public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
    {
        if (selfBuffList.Count == 0)
        {
            return false;
        }
        foreach (var item in selfBuffList)
        {
            if (item.Value.isDebuff)
            {
                return true;
            }
        }
        return false;
    }

}
