/// <summary>
/// 乾坤一击
/// </summary>
class SkillQianKunYiJi : SKSkill, IAttackUpRate
{
    public const int SKILL_ROUND_NUM = 0;
        
    public const int EXPERT_RATE = 0;
    public const int EXPERT_DAMAGE = 1;
       
    public const int LEVEL_DAMAGE = 0;
    public const int LEVEL_SP = 1;

    /// <summary>
    /// Starts at 0 and gains only level and expert bonuses; GetAttUpRate adds it to the attack
    /// bonus.
    /// </summary>
    public int damage;
    public int roundCount;
    
    public SkillQianKunYiJi()
    {
    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);
        type = 3;
        // The round count comes from the skill data and is passed to every SKBuffPiLao this skill
        // creates.
        roundCount = skill_data_s[SKILL_ROUND_NUM];
        buff_id = 3;
        
        if (expert_level >= 0)
        {
            rate += expert_data_s[EXPERT_RATE];
            damage += expert_data_s[EXPERT_DAMAGE];
        }

        if (level >= 1)
        {
            damage += level_data_s[LEVEL_DAMAGE];
            sp += level_data_s[LEVEL_SP];
        }
    }

    /// <summary>
    /// Writes roundCount back for the description, then converts damage and roundCount.
    /// </summary>
    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_ROUND_NUM] = roundCount;
        damage = SKGameDefine.sRevertNum(damage);
        roundCount = SKGameDefine.sRevertNum(roundCount);
    }

    public override SKBuff CreateBuff()
    {
        return new SKBuffPiLao(buff_id, buff_time, roundCount);
    }

    /// <summary>
    /// Base bonus plus the level damage: attPlus 120 with damage 30 gives 50.
    /// </summary>
    public int GetAttUpRate()
    {
        return attPlus - 100 + damage;
    }
}
