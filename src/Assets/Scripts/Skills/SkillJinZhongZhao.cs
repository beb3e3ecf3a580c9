/*
 * Builds a self buff whose trigger rate sinks each time AddSpawnCount is called. Init adds the
 * expert and level bonuses to both rate and buff_time, and reads the penalty from the static
 * values table. InitLater saves the final duration into buff_data_s[0]. CreateBuff makes a plain
 * SKBuff with that duration, and CanTrigger checks buff_id in the caster's dictionary, with null
 * meaning no match.
 */
using System.Collections.Generic;

/// <summary> 金钟罩 [自身Buff]
/// 每召唤一次怪物，触发概率降低一次。
/// </summary>
class SkillJinZhongZhao : SKSkill, ICheckBuff
{
    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;
    /// <summary> 持续时间 </summary>
    public const int EXPERT_BUFF_TIME = 1;

    /// <summary> 增加的概率 </summary>
    public const int LEVEL_RATE = 0;
    /// <summary> 持续时间 </summary>
    public const int LEVEL_BUFF_TIME = 1;

    /// <summary>召唤怪物后减少的概率</summary>
    private int SKILL_JZZ_RATE_DOWN;

    public SkillJinZhongZhao()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 4;
        buff_id = 7;
        buff_time = buff_data_s[0];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[0];
            buff_time += expert_data_s[1];
        }
        //等级增强
        if (level >= 1)
        {
            rate += level_data_s[0];
            buff_time += level_data_s[1];
        }
        // Looked up by key in the game's static values table; AddSpawnCount subtracts this amount
        // per call.
        SKILL_JZZ_RATE_DOWN = KGameData.sJsObjData_GameStaticValues["SKILL_JZZ_RATE_DOWN"].toInt();
    }

    public override void InitLater()
    {
        base.InitLater();
        buff_data_s[0] = buff_time;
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

    public void AddSpawnCount()
    {
        // Lowers rate directly and cumulatively: with rate 40 and a penalty of 5, three calls
        // leave 25. The class keeps no spawn counter that could undo this.
        rate -= SKILL_JZZ_RATE_DOWN;
    }
}
