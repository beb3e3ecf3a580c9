/// <summary> 赤炎盾(火球)
/// 沿用火球术的效果，只改变施放模式。
/// </summary>
class SkillChiYanDun : SkillHuoQiuShu
{
    public SkillChiYanDun()
        : base()
    {
    }

    public override void Init(int id, int level, int[] skillExpert)
    {
        base.Init(id, level, skillExpert);

        // Set after base.Init, so this cast type replaces whatever the parent's setup assigned.
        type = 4;
    }
}
