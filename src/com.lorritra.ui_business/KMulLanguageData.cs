/// <summary>
/// Multi language data.
/// </summary>
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using SimpleJSON;

/// <summary>
/// Static store for localized text, loaded in two stages. LoadTextPoolData reads the keyed pool
/// from a bundled resource, and LoadData later takes the name and description arrays from game
/// data. KMulLanguage reads both.
/// </summary>
public class KMulLanguageData {
	/// <summary>
	/// Set only by LoadTextPoolData and null until then.
	/// </summary>
	private static JsonData textPool = null;//文本池

	/// <summary>
	/// Each array below is looked up by id through KMulLanguage's getters and stays null until
	/// LoadData runs.
	/// </summary>
	public static JsonData equipsName;
	public static JsonData herosName;
	public static JsonData herosDesc;
	public static JsonData petsName;
	public static JsonData petsSkillName;
	public static JsonData petsSkillDesc;
	public static JsonData petsSkillDuration;
	public static JsonData gemsName;
	public static JsonData herosSkillName;
	public static JsonData herosSkillOccasion;
	public static JsonData herosSkillDesc;
	public static JsonData herosSkillDuration;
	public static JsonData herosSkillExpertEffectDesc;
	public static JsonData herosSkillLevelEffectDesc;
	public static JsonData stagesName;
	public static JsonData enemiesName;
	public static JsonData itemsName;
	public static JsonData itemsDesc;
	public static JsonData chestName;
	public static JsonData chestDesc;
	public static JsonData vipPrivilege;
	public static JsonData helpTitle;
	public static JsonData helpContent;
	public static JsonData loadingHint;
	public static JsonData heroCombineSkill;
	public static JsonData pkWinRoar;
	public static JsonData treasure_aoyi_name;
	public static JsonData treasure_aoyi_desc;
	public static JsonData treasure_aoyi_improvement;
	public static JsonData treasure_clip_name;
	public static JsonData achievementsName;
	
	
	public static JsonData GetTextPool() {
		return textPool;
	}
	
	public static void LoadTextPoolData()
	{			
		// Resources.Load returns null when no text_pool asset is found, and the as cast then gives
		// null, so the next line would throw.
		TextAsset ta = Resources.Load("text_pool") as TextAsset;
		string txt = ta.text;
		// The pool has to be a JSON object of key to text, since GetText looks texts up by key.
		textPool = JsonMapper.ToObject(txt);

		// Fills the KGameDefine name fields from the pool, so each of these keys must be present.
		// KMessageDialog's gold and money prompts read GOLD_NAME and MONEY_NAME, so this has to
		// run before them.
		KGameDefine.MONEY_NAME 	= textPool["S_MONEY_NAME"].toString();
		KGameDefine.GOLD_NAME 	= textPool["S_GOLD_NAME"].toString();
		KGameDefine.HERO_POINT_NAME 	= textPool["S_HERO_POINT_NAME"].toString();
		KGameDefine.FAME_NAME = textPool["S_FAME_NAME"].toString();
		KGameDefine.AP_NAME = textPool["S_AP_NAME"].toString();
		KGameDefine.EXP_NAME = textPool["S_EXP_NAME"].toString();
		KGameDefine.INVENTORY_NAME = textPool["S_INVENTORY_NAME"].toString();
		KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST = textPool["S_HOST_CANNOT_CONNECT"].toString();
	}

	//进入游戏之后加载
	public static void LoadData(JsonData data) {
		// data must be a JSON object. Two keys differ from the field names they feed: COUNTRY_NAME
		// goes to KGameDefine.COUNTRY_NAME and achievement_name goes to achievementsName.
		JsonData equipKindCN = data["EquipKindCN"];
		JsonData equipWordCN = data["EquipWordCN"];
		JsonData heroDescCN = data["HeroDescCN"];
		JsonData countryNameCN = data["COUNTRY_NAME"];
		JsonData heroRareCN = data["HeroRareCN"];
		JsonData skillTypeCN = data["SkillTypeCN"];
		JsonData petRareCN = data["PetRareCN"];
		JsonData setName = data["SetName"];
		
		// These eight tables are copied into string arrays, while the fields below keep JsonData
		// references.
		KGameDefine.EquipKindCN 	= JsonDataToStringArray(equipKindCN);
		KGameDefine.EquipWordCN 	= JsonDataToStringArray(equipWordCN);
		KGameDefine.HeroDescCN 		= JsonDataToStringArray(heroDescCN);
		KGameDefine.COUNTRY_NAME 	= JsonDataToStringArray(countryNameCN);
		KGameDefine.HeroRareCN 		= JsonDataToStringArray(heroRareCN);
		KGameDefine.SkillTypeCN 	= JsonDataToStringArray(skillTypeCN);
		KGameDefine.PetRareCN 		= JsonDataToStringArray(petRareCN);
		KGameDefine.SetName 		= JsonDataToStringArray(setName);

		// Each value must be a JSON array, because KMulLanguage reads Count and indexes it by id.
		equipsName		 	= data["equipsName"];
		herosName		 	= data["herosName"];
		herosDesc		 	= data["herosDesc"];
		petsName		 	= data["petsName"];
		petsSkillName		= data["petsSkillName"];
		petsSkillDesc		= data["petsSkillDesc"];
		petsSkillDuration	= data["petsSkillDuration"];
		gemsName		 	= data["gemsName"];
		herosSkillName	 	= data["herosSkillName"];
		herosSkillOccasion 	= data["herosSkillOccasion"];
		herosSkillDesc	 	= data["herosSkillDesc"];
		herosSkillDuration	= data["herosSkillDuration"];
		herosSkillExpertEffectDesc = data["herosSkillExpertEffectDesc"];
		herosSkillLevelEffectDesc = data["herosSkillLevelEffectDesc"];
		stagesName		 	= data["stagesName"];
		enemiesName		 	= data["enemiesName"];
		itemsName		 	= data["itemsName"];
		itemsDesc		 	= data["itemsDesc"];
		chestName			= data["chestName"];
		chestDesc			= data["chestDesc"];
		vipPrivilege		= data["vipPrivilege"];
		helpTitle			= data["helpTitle"];
		helpContent			= data["helpContent"];
		loadingHint			= data["loadingHint"];
		heroCombineSkill	= data["heroCombineSkill"];
		pkWinRoar			= data["pkWinRoar"];
		treasure_aoyi_name	= data["treasure_aoyi_name"];
		treasure_aoyi_desc	= data["treasure_aoyi_desc"];
		treasure_aoyi_improvement	= data["treasure_aoyi_improvement"];
		treasure_clip_name	= data["treasure_clip_name"];
		achievementsName	= data["achievement_name"];
	}
	
	/// <summary>
	/// Copies array elements in index order, e.g. ["a","b"] becomes {"a","b"}; an empty array gives
	/// an empty string array.
	/// </summary>
	static string[] JsonDataToStringArray(JsonData jsonData) {
		List<string> list = new List<string>();
		
		for(int i = 0; i < jsonData.Count; i++) {
			list.Add(jsonData[i].toString());
		}
		
		return list.ToArray();
	}
		
}
