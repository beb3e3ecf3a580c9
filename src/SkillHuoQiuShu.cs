/*
 * A damage skill whose attack bonus and SP cost grow with level. Each cast creates an
 * SKBuffDianRan with id 0 that carries the skill level. CheckTriggerBuff reports whether a buff
 * list holds key 17, and GetAttUpRate gives the attack bonus over 100.
 */
using System.Collections.Generic;

/// <summary>
/// 火球术
/// </summary>
class SkillHuoQiuShu:SKSkill,IAttackUpRate
{
    public const int EXPERT_RATE = 0;
    public const int EXPERT_ATT = 1;

    public const int LEVEL_ATT = 0;
    public const int LEVEL_SP = 1;

    public SkillHuoQiuShu()
    {
      
    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 3;
        // buff_time is not set here, so it keeps the base -1 and InitTime leaves it unchanged.
        buff_id = 0;

        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            attPlus += expert_data_s[EXPERT_ATT];
        }

        if (level >= 1)
        {
            attPlus += level_data_s[LEVEL_ATT];
            sp += level_data_s[LEVEL_SP];
        }
    }

    public override SKBuff CreateBuff()
    {
        return new SKBuffDianRan(buff_id, buff_time, level);
    }

    /// <summary>
    /// True when the given buff list holds an entry under key 17; only the key is checked.
    /// </summary>
    public bool CheckTriggerBuff(Dictionary<int, SKBuff> buffList)
    {
        if (buffList.ContainsKey(17))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// attPlus 130 gives 30.
    /// </summary>
    public int GetAttUpRate()
    {
        return attPlus - 100;
    }
}
