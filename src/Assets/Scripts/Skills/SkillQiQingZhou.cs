/// <summary> 七情咒(Buff技能)
/// 有使用次数限制；专精增强的是触发概率，等级增强的是持续时间。
/// </summary>
class SkillQiQingZhou : SKSkill
{
    /// <summary> 执行次数 </summary>
    public const int SKILL_COUNT = 0;

    /// <summary> 提高的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 提高的持续时间 </summary>
    public const int LEVEL_BUFF_TIME = 0;

    /// <summary> 执行次数 </summary>
    public int count;

    public SkillQiQingZhou()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 2;
        // The use count comes from skill_data_s and does not change with the expert or level
        // bonuses.
        count = skill_data_s[SKILL_COUNT];
        buff_id = 16;
        buff_time = buff_data_s[0];

        //专精增强
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
        }
        //等级增强
        if (level >= 1)
        {
            // Level lengthens the duration without raising the sp cost.
            buff_time += level_data_s[LEVEL_BUFF_TIME];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_COUNT] = count;
        buff_data_s[0] = buff_time;
        // Count is converted only after both raw values are saved, so Reset can rebuild it from
        // skill_data_s.
        count = SKGameDefine.sRevertNum(count);
    }

    public override SKBuff CreateBuff()
    {
        // Each created buff spends one use. With 3 uses, CanPlay returns false once three buffs
        // have been made.
        count--;
        return new SKBuffQiQingZhou(buff_id, buff_time);
    }

    public override bool CanPlay(int heroSp)
    {
        if (!base.CanPlay(heroSp) || count <= 0)
        {
            return false;
        }

        return true;
    }

    public override void Reset()
    {
        base.Reset();
        // Restores the full use count; buff_time stays as InitLater left it.
        count = SKGameDefine.sRevertNum(skill_data_s[SKILL_COUNT]);
    }
}
