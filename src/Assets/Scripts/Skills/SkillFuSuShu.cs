/*
 * Builds a limited-use self buff that raises maximum HP and heals. Init sums the base, expert and
 * level values. InitLater stores the raw sums in skill_data_s and buff_data_s, then converts the
 * working fields with SKGameDefine.sRevertNum. Each CreateBuff spends one use, CanPlay refuses
 * once uses run out, and Reset refills count from the stored sum. CanTrigger checks only the
 * caster's dictionary, and a null one allows the cast.
 */
using System.Collections.Generic;
/// <summary> 斧塑术(提高体力上限并回血的Buff)
/// 有使用次数限制。
/// </summary>
class SkillFuSuShu : SKSkill, ICheckBuff
{
    /// <summary> 体力上限提高比例 </summary>
    public const int SKILL_HP_UP_RATE = 0;
    /// <summary> 执行次数 </summary>
    public const int SKILL_COUNT = 1;

    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;
    /// <summary> 增加的体力上限提高比例 </summary>
    public const int EXPERT_HP_UP_RATE = 1;

    /// <summary> 提高的回血比例 </summary>
    public const int LEVEL_CURE_RATE = 0;
    /// <summary> 提高的气量消耗 </summary>
    public const int LEVEL_SP = 1;

    /// <summary> 体力上限提高比例 </summary>
    public int hpUpRate;
    /// <summary> 执行次数 </summary>
    public int count;

    /// <summary> 回血比例 </summary>
    public int cureRate;

    public SkillFuSuShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 2;
        hpUpRate = skill_data_s[SKILL_HP_UP_RATE];
        count = skill_data_s[SKILL_COUNT];
        buff_id = 5;
        buff_time = buff_data_s[0];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            hpUpRate += expert_data_s[EXPERT_HP_UP_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            // cureRate has no base entry in skill_data_s, so below level 1 it stays at its default
            // of 0.
            cureRate += level_data_s[0];
            sp += level_data_s[LEVEL_SP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_HP_UP_RATE] = hpUpRate;
        // Raw sums are saved before the conversion below; Reset rebuilds count from this slot, so
        // this order must hold.
        skill_data_s[SKILL_COUNT] = count;

        hpUpRate = SKGameDefine.sRevertNum(hpUpRate);
        count = SKGameDefine.sRevertNum(count);
        cureRate = SKGameDefine.sRevertNum(cureRate);
        buff_data_s[0] = buff_time;
    }

    public override SKBuff CreateBuff()
    {
        // Spends one use per buff created. With count 2, two calls bring it to 0 and CanPlay then
        // fails until Reset.
        count--;
        return new SKBuffFuSu(buff_id, buff_time, hpUpRate, cureRate);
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
        // Refills from the raw count InitLater saved, applying the same conversion InitLater used.
        count = SKGameDefine.sRevertNum(skill_data_s[SKILL_COUNT]);
    }

    #region 接口方法
    //自身已有本技能效果Buff时不触发。
    public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
    {
        if (selfBuffList != null && selfBuffList.ContainsKey(buff_id))
        {
            return false;
        }
        return true;
    }
    #endregion
}
