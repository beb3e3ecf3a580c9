/// <summary> 噬魔术(返气)
/// 专精和等级都提高返气比例。
/// </summary>
class SkillShiMoShu : SKSkill
{
    /// <summary> 返气比例 </summary>
    public const int SKILL_GET_SP = 0;

    /// <summary> 专精增强 返气比例 </summary>
    public const int EXPERT_GET_SP = 0;

    /// <summary> 等级增强 返气比例 </summary>
    public const int LEVEL_GET_SP = 0;

    /// <summary> 返气比例 </summary>
    public int getSpReturn;

    public SkillShiMoShu()
        : base()
    {

    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        type = 0;
        buff_id = 23;
        // Expert and level bonuses both add to this one return value; neither changes rate or sp.
        getSpReturn = skill_data_s[SKILL_GET_SP];

        //专精增强
        if (expert_level >= 0)
        {
            getSpReturn += expert_data_s[EXPERT_GET_SP];
        }
        //等级增强
        if (level >= 1)
        {
            getSpReturn += level_data_s[LEVEL_GET_SP];
        }
    }

    public override void InitLater()
    {
        base.InitLater();
        skill_data_s[SKILL_GET_SP] = getSpReturn;
        // skill_data_s keeps the raw sum while the field holds the converted value.
        getSpReturn = SKGameDefine.sRevertNum(getSpReturn);
    }

    public int GetSPReturn()
    {
        // Returns the converted value, so read it after InitLater; before that, it holds the raw
        // sum from Init.
        return getSpReturn;
    }
}
