/// <summary> 鼓舞(加速Buff)
/// 专精和等级都提高增加的速度。
/// </summary>
class SkillGuWu : SKSkill
{
    /// <summary> 增加的速度 </summary>
    public const int SKILL_SPEED_UP = 0;

    /// <summary> 增加的速度 </summary>
    public const int EXPERT_SPEED_UP = 0;

    /// <summary> 增加的速度 </summary>
    public const int LEVEL_SPEED_UP = 0;

    /// <summary> 增加的速度 </summary>
    public int speedUp;

    public SkillGuWu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        // speedUp starts from the skill's base value; both bonuses below add to it, not to the
        // trigger rate.
        speedUp = skill_data_s[SKILL_SPEED_UP];
        buff_id = 11;

        //专精增强
        if (expert_level >= 0)
        {
            speedUp += expert_data_s[EXPERT_SPEED_UP];
        }
        //等级增强
        if (level >= 1)
        {
            speedUp += level_data_s[LEVEL_SPEED_UP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_SPEED_UP] = speedUp;
        // Save the raw sum first, then convert; swapping these two lines would store the converted
        // value in skill_data_s instead.
        speedUp = SKGameDefine.sRevertNum(speedUp);
    }

    public override SKBuff CreateBuff()
    {
        // The class does not implement ICheckBuff, so it has no buff check of its own before this
        // is called.
        return new SKBuffGuWu(buff_id, buff_time, speedUp);
    }
}
