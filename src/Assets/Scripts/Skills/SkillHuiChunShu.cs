/// <summary> 回春术(回血)
/// </summary>
class SkillHuiChunShu : SKSkill
{
    /// <summary> 增加的概率 </summary>
    public const int EXPERT_RATE = 0;

    /// <summary> 提高的回血血量 </summary>
    public const int LEVEL_HEATH = 0;
    /// <summary> 提高的气量消耗 </summary>
    public const int LEVEL_SP = 1;

    /// <summary> 效果值 </summary>
    public int healthUp;

    public SkillHuiChunShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 4;
        // The base heal comes from skill_data_s[0]. Level adds level_data_s[0] to the heal and
        // level_data_s[1] to the sp cost; these literal indexes match LEVEL_HEATH and LEVEL_SP.
        healthUp = skill_data_s[0];

        //专精增强
        if (expert_level >= 0)
        {
            // Expert raises only the trigger rate, never the heal amount.
            rate += expert_data_s[0];
        }
        //等级增强
        if (level >= 1)
        {
            healthUp += level_data_s[0];
            sp += level_data_s[1];
        }
    }

    public override void InitLater()
    {
        base.InitLater();

        // Stores the summed heal before healthUp is converted, so skill_data_s[0] keeps the raw
        // value.
        skill_data_s[0] = healthUp;

        healthUp = SKGameDefine.sRevertNum(healthUp);
    }
}
