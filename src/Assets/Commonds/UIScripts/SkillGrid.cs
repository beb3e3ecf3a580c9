using UnityEngine;
using LitJson;

/**
 * 技能格子: 技能/宠物窗口里的技能图标
 */
public class SkillGrid : MonoBehaviour
{
	public UISprite BG;				//类型底框
	public UISprite SkillImg;		//技能图标
	public UILabel LevelLabel;
	public GameObject Recommend;	//推荐标记

	//技能id 0-9攻击 10-19防御 20-29辅助 30-39特殊
	static string[] sTypeNames = new string[] { "atk", "def", "asst", "spc" };

	public void SetGrid()
	{
		BG.alpha = 0;
		SkillImg.alpha = 0;
		LevelLabel.text = string.Empty;
		Recommend.SetActive(false);
	}

	public void SetGrid(int id, int level)
	{
		SetGrid(id, level, null);
	}

	//level < 0: 还没有这个技能
	public void SetGrid(int id, int level, JsonData recommend)
	{
		if (id < 0)
		{
			SetGrid();
			return;
		}
		BG.alpha = 1;
		BG.spriteName = sTypeNames[id / 10] + "_bg";
		SkillImg.alpha = 1;
		SkillImg.spriteName = GetSpriteName(id);
		SkillImg.color = (level >= 0) ? Color.white : Color.gray;
		LevelLabel.text = (level >= 0) ? "LV" + (level + 1) : string.Empty;
		Recommend.SetActive(IsRecommend(id, recommend));
	}

	public void SetPetSkill(int pet_skill)
	{
		if (pet_skill < 0)
		{
			SetGrid();
			return;
		}
		JsonData skillData = KGameData.sJSData_PetSkillData[pet_skill];
		int animal_id = skillData["animal_id"].toInt();
		int rare_id = skillData["rare"].toInt();
		int term_type_id = skillData["skill_type"].toInt();

		BG.alpha = 1;
		if (rare_id == 0)
			BG.spriteName = "asst_bg";
		else if (rare_id == 1)
			BG.spriteName = "spc_bg";
		else
			BG.spriteName = "def_bg";

		SkillImg.alpha = 1;
		SkillImg.color = Color.white;
		if (animal_id >= 0)
			SkillImg.spriteName = "pet_skill_" + animal_id;
		else if (term_type_id == -100)
			SkillImg.spriteName = "FIGHT";
		else
			SkillImg.spriteName = ((KGameDefine.EquipWordEN)term_type_id).ToString();

		LevelLabel.text = string.Empty;
		Recommend.SetActive(false);
	}

	public static string GetSpriteName(int id)
	{
		return sTypeNames[id / 10] + "_" + (id % 10 + 1);
	}

	static bool IsRecommend(int id, JsonData recommend)
	{
		if (recommend == null)
			return false;
		for (int i = 0; i < recommend.Count; i++)
		{
			if (recommend[i].toInt() == id)
				return true;
		}
		return false;
	}
}
