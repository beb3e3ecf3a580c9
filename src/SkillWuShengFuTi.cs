/*
 * A skill with a limited number of uses per battle. Each CreateBuff spends one use and creates an
 * SKBuffYunXuan with id 2. CanPlay refuses once the uses run out, and Reset refills them from the
 * stored data. GetDamagePlus adds damage equal to a percentage of a max HP value, and CanTrigger
 * holds the skill back while the opponent already carries its buff.
 */
using System.Collections.Generic;

/// <summary>
/// 舞圣附体
/// </summary>
class SkillWuShengFuTi : SKSkill, IAttackUpRate, ICheckBuff
{
    public const int SKILL_DAMAGE_PLUS = 0;
    public const int SKILL_COUNT = 1;

    public const int EXPERT_RATE = 0;
    public const int EXPERT_DAMAGE_PLUS = 1;
     
    public const int LEVEL_ATT = 0;
    public const int LEVEL_SP = 1;
    public const int LEVEL_DAMAGE_PLUS = 2;

    public int damagePlus;
    public int count;
    
    public SkillWuShengFuTi()
    {
    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 3;
        // Damage percent and use count come from skill_data_s, and the buff duration from the
        // first buff_data entry.
        damagePlus = skill_data_s[SKILL_DAMAGE_PLUS];
        count = skill_data_s[SKILL_COUNT];
        buff_id = 2;
        buff_time = buff_data_s[0];
        
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            damagePlus += expert_data_s[EXPERT_DAMAGE_PLUS];
        }   

        if (level >= 1)
        {
            attPlus += level_data_s[LEVEL_ATT];
            sp += level_data_s[LEVEL_SP];
            damagePlus += level_data_s[LEVEL_DAMAGE_PLUS];
        }
    }

    /// <summary>
    /// Writes the final values back into the arrays, for the text and for Reset, before converting
    /// the fields.
    /// </summary>
    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_DAMAGE_PLUS] = damagePlus;
        skill_data_s[SKILL_COUNT] = count;
        damagePlus = SKGameDefine.sRevertNum(damagePlus);
        count = SKGameDefine.sRevertNum(count);
        buff_data_s[0] = buff_time;
    }

    /// <summary>
    /// hpMax 3000 with a damagePlus of 10 gives 300, rounded down.
    /// </summary>
    public int GetDamagePlus(int hpMax)
    {
        return hpMax * damagePlus / 100;
    }

    public override SKBuff CreateBuff()
    {
        count--;
        return new SKBuffYunXuan(buff_id, buff_time);
    }

    public override void Reset()
    {
        base.Reset();
        count = SKGameDefine.sRevertNum(skill_data_s[SKILL_COUNT]);
    }

    public override bool CanPlay(int heroSp)
    {
        if(!base.CanPlay(heroSp) || count <= 0)
        {
            return false;
        }
        return true;
    }

    public int GetAttUpRate()
    {
        return attPlus - 100;
    }

    /// <summary>
    /// False only when the opponent's list already holds this skill's buff id; a null opponent list
    /// allows the trigger.
    /// </summary>
    public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
    {
        if(opBuffList != null && opBuffList.ContainsKey(buff_id))
        {
            return false;
        }
        return true;
    }
}
