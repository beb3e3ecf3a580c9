/*
 * Builds an attack-lowering debuff for the opponent. Init starts the duration from buff_data_s[0]
 * and attDownRate from skill_data_s, adds the expert bonus to rate and the level bonuses to both
 * values. InitLater saves the raw sums and converts attDownRate with SKGameDefine.sRevertNum.
 * CreateBuff passes the duration and the converted rate into SKBuffXuRuo, and CanTrigger checks
 * buff_id in the opponent's dictionary, with null meaning no match.
 */
using System.Collections.Generic;
/// <summary> 虚弱(降伤害)
/// 专精增强的是触发概率；等级提高持续时间和减攻击比率。
/// </summary>
class SkillXuRuo : SKSkill, ICheckBuff
{
    /// <summary> 减攻击比率 </summary>
    public const int SKILL_ATT_DOWN = 0;

    /// <summary> 提高的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 提高的持续时间 </summary>
    public const int LEVEL_BUFF_TIME = 0;
    /// <summary> 减攻击比率 </summary>
    public const int LEVEL_ATT_DOWN = 1;

    /// <summary> 实际减攻击比率 </summary>
    public int attDownRate;

    public SkillXuRuo()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 3;
        buff_id = 19;
        buff_time = buff_data_s[0];
        attDownRate = skill_data_s[SKILL_ATT_DOWN];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            buff_time += level_data_s[LEVEL_BUFF_TIME];
            // Level raises the duration and the attack reduction but leaves the sp cost unchanged.
            attDownRate += level_data_s[LEVEL_ATT_DOWN];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_ATT_DOWN] = attDownRate;
        // Conversion follows the save, so skill_data_s keeps the raw value for later reads.
        attDownRate = SKGameDefine.sRevertNum(attDownRate);
        buff_data_s[0] = buff_time;
    }

    public override SKBuff CreateBuff()
    {
        return new SKBuffXuRuo(buff_id, buff_time, attDownRate);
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
