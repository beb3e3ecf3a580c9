/// <summary> 烈阳术(Buff类)
/// 专精等级提高的是暴击变化，等级提高的是延长时间。
/// </summary>
class SkillLieYangShu : SKSkill
{
    /// <summary> 延长时间 </summary>
    public const int SKILL_TIME_DELTA = 0;
    /// <summary> 暴击变化 </summary>
    public const int SKILL_CRIT_UP = 1;

    /// <summary> 提高的暴击变化 </summary>
    public const int EXPERT_CRIT_UP = 0;

    /// <summary> 增加的延长时间 </summary>
    public const int LEVEL_TIME_DELTA = 0;

    /// <summary> 延长时间 </summary>
    public int timeDelta;
    /// <summary> 暴击变化 </summary>
    public int critUp;

    public SkillLieYangShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 0;
        buff_id = 10;
        timeDelta = skill_data_s[SKILL_TIME_DELTA];
        // Both values start from skill_data_s. buff_time is not set in this class, so it stays as
        // base.Init left it.
        critUp = skill_data_s[SKILL_CRIT_UP];

        //专精增强
        if (expert_level >= 0)
        {
            critUp += expert_data_s[EXPERT_CRIT_UP];
        }
        //等级增强
        if (level >= 1)
        {
            // Level extends only timeDelta; critUp changes only with the expert bonus.
            timeDelta += level_data_s[LEVEL_TIME_DELTA];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_TIME_DELTA] = timeDelta;
        // Both raw sums are saved before either field is converted.
        skill_data_s[SKILL_CRIT_UP] = critUp;

        critUp = SKGameDefine.sRevertNum(critUp);
        // Unlike critUp, timeDelta goes through SKGameDefine.sScaleDataToTime instead of
        // sRevertNum.
        timeDelta = SKGameDefine.sScaleDataToTime(timeDelta);
    }

    public override SKBuff CreateBuff()
    {
        // Receives the converted timeDelta and critUp along with buff_time.
        return new SKBuffLieYangShu(buff_id, buff_time, timeDelta, critUp);
    }
}
