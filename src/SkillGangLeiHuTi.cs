/// <summary>
/// 钢雷护体
/// </summary>
class SkillGangLeiHuTi : SKSkill
{
    public const int SKILL_ABSORB_RATE = 0;
    public const int SKILL_COUNT = 1;

    public const int EXPERT_RATE = 0;
    public const int EXPERT_ABSORB_RATE = 1;
     
    public const int LEVEL_RATE = 0;
    public const int LEVEL_ABSORB_RATE = 1;

    /// <summary>
    /// Percent of maximum HP that SetAbsorbDamage turns into absorbed damage.
    /// </summary>
    public int absorbRate;
    /// <summary>
    /// Uses left in the current battle: CreateBuff takes one, CanPlay refuses at zero, and Reset
    /// refills it.
    /// </summary>
    public int count;
    public int absorbDamage;
    
    public SkillGangLeiHuTi()
    {
    }

    /// <summary>
    /// Reads absorb rate and use count from skill_data_s and fixes the buff id at 6; level bonuses
    /// raise both rate and absorb rate.
    /// </summary>
    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);
        
        type = 1;
        absorbRate = skill_data_s[SKILL_ABSORB_RATE];
        count = skill_data_s[SKILL_COUNT];
        buff_id = 6;

        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            absorbRate += expert_data_s[EXPERT_ABSORB_RATE];
        }

        if (level >= 1)
        {
            rate += level_data_s[LEVEL_RATE];
            absorbRate += level_data_s[LEVEL_ABSORB_RATE];
        }
    }

    /// <summary>
    /// Stores the level-adjusted absorb rate and count back into skill_data_s, where the
    /// description and Reset read them, and only then converts the fields.
    /// </summary>
    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_ABSORB_RATE] = absorbRate;
        skill_data_s[SKILL_COUNT] = count;
        absorbRate = SKGameDefine.sRevertNum(absorbRate);
        count = SKGameDefine.sRevertNum(count);
    }

    public override SKBuff CreateBuff()
    {
        count--;
        return new SKBuffGangLeiHuTi(buff_id, buff_time,absorbDamage);
    }

    public override bool CanPlay(int heroSp)
    {
        if(!base.CanPlay(heroSp) || count <= 0)
        {
            return false;
        }
        return true;
    }

    public override void Reset()
    {
        base.Reset();
        count = SKGameDefine.sRevertNum(skill_data_s[SKILL_COUNT]);
    }

    /// <summary>
    /// Must be called before CreateBuff, which passes absorbDamage to the new buff; with 2000 max
    /// HP and a rate of 30 the buff gets 600.
    /// </summary>
    public void SetAbsorbDamage(int hpMax)
    {
        absorbDamage = hpMax * absorbRate / 100;
    }

}
