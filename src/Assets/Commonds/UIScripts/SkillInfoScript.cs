using UnityEngine;

/**
 * 技能详情弹窗
 */
public class SkillInfoScript : MonoBehaviour
{
	public UILabel NameLabel;
	public SkillGrid SkillBox;
	public UILabel InfoLabel;
	public GameObject CloseButton;

	public void SetSkillInfo(SKSkill skill)
	{
		SetSkillInfo(skill, null);
	}

	//heroData: 当前武将,格子上标出推荐技能
	public void SetSkillInfo(SKSkill skill, SKHeroData heroData)
	{
		gameObject.SetActive(true);
		NameLabel.text = KGameDefine.LABEL_COLOR_SKILL + skill.GetName();
		if (skill is SKSkillPet)
		{
			SkillBox.SetPetSkill(skill.id);
		}
		else
		{
			SkillBox.SetGrid(skill.id, skill.level, (heroData != null) ? heroData.GetRecommendSkill() : null);
		}
		InfoLabel.text = skill.GetSkillDesc();
		UIEventListener.Get(CloseButton).onClick = CloseOnClick;
	}

	void CloseOnClick(GameObject sender)
	{
		gameObject.SetActive(false);
	}
}
