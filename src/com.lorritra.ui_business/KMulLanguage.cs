/// <summary>
/// Multi language.
/// </summary>
using UnityEngine;
using LitJson;

/// <summary>
/// Looks up localized strings. Keyed texts come from KMulLanguageData's text pool, indexed names
/// come from the arrays its LoadData fills, and "_abc_" is returned for any miss.
/// </summary>
public class KMulLanguage {
	/// <summary>
	/// Created lazily on the first GetInst call; the instance holds no state of its own.
	/// </summary>
	private static KMulLanguage instance;
	
	KMulLanguage() {
	}
	
	static KMulLanguage GetInst() {
		if(instance == null) {
			instance = new KMulLanguage();
		}
		
		return instance;
	}
	
	/// <summary>
	/// KMulLanguageData.LoadTextPoolData must have run first, since the pool is set only there. A
	/// missing key yields "_abc_". When vars is given, the text is passed to KTextUtil along with
	/// '#'.
	/// </summary>
	string GetText(string key, object[] vars) {
		JsonData textPool = KMulLanguageData.GetTextPool();
		
		if(textPool.Contains(key)) {
			string text = textPool[key].toString();
			
			if(vars != null) {
				return KTextUtil.sGetTextWithVar(text, vars, '#');
			} else {
				return text;
			}
		} else {
			return "_abc_";
		}
	}
	
	/// <summary>
	/// A null literal binds to the params array itself, so vars is null and the raw text comes back
	/// without substitution.
	/// </summary>
	public static string sGetText(string key) {
		return sGetText(key, null);
	}
	
	public static string sGetText(string key, params object[] vars) {
		return GetInst().GetText(key, vars);
	}
	
	/// <summary>
	/// Pairs label[i] with key[i], so key needs at least as many entries as label; null labels are
	/// skipped.
	/// </summary>
	public static void sSetLabelText(UILabel[] label, params string[] key) {
		for(int i = 0; i < label.Length; i++) {
			if (label [i] != null)
			{
				label [i].text = sGetText (key [i]);
			}

		}
	}
	
	/// <summary>
	/// Accepts ids from 0 to Count - 1; e.g. with 10 entries, ids -1 and 10 both return "_abc_".
	/// The array must already be set by KMulLanguageData.LoadData, since Count is read from it.
	/// </summary>
	static string sGetJsonStr(JsonData jsonData, int id) {
		if(id >= 0 && id < jsonData.Count) {
			return jsonData[id].toString();
		}
		
		return "_abc_";
	}

	/// <summary>
	/// Each getter below maps an id straight to an index in one of the KMulLanguageData arrays.
	/// </summary>
	public static string sGetEquipName(int id) {
		return sGetJsonStr(KMulLanguageData.equipsName, id);
	}

	public static string sGetItemName(int id) {
		return sGetJsonStr(KMulLanguageData.itemsName, id);
	}

	public static string sGetItemDesc(int id) {
		return sGetJsonStr(KMulLanguageData.itemsDesc, id);
	}
	
	public static string sGetGemName(int id) {
		return sGetJsonStr(KMulLanguageData.gemsName, id);
	}
	
	public static string sGetPetName(int id) {
		return sGetJsonStr(KMulLanguageData.petsName, id);
	}
	
	public static string sGetChestName(int id) {
		return sGetJsonStr(KMulLanguageData.chestName, id);
	}
	
	public static string sGetChestDesc(int id) {
		return sGetJsonStr(KMulLanguageData.chestDesc, id);
	}
	
	public static string sGetTreasureClipName(int id) {
		return sGetJsonStr(KMulLanguageData.treasure_clip_name, id);
	}
	
	public static string sGetTreasureAoYiName(int id) {
		return sGetJsonStr(KMulLanguageData.treasure_aoyi_name, id);
	}
	
	public static string sGetTreasureAoYiDesc(int id) {
		return sGetJsonStr(KMulLanguageData.treasure_aoyi_desc, id);
	}
	
	public static string sGetHeroDesc(int id) {
		return sGetJsonStr(KMulLanguageData.herosDesc, id);
	}
	
	public static string sGetHeroName(int id) {
		return sGetJsonStr(KMulLanguageData.herosName, id);
	}
	
	public static string sGetPetSkillName(int id) {
		return sGetJsonStr(KMulLanguageData.petsSkillName, id);
	}
	
	public static string sGetHeroSkillName(int id) {
		return sGetJsonStr(KMulLanguageData.herosSkillName, id);
	}
	
	public static string sGetSkillOccasion(int id) {
		return sGetJsonStr(KMulLanguageData.herosSkillOccasion, id);
	}
	
	public static string sGetSkillDesc(int id) {
		return sGetJsonStr(KMulLanguageData.herosSkillDesc, id);
	}
	
	public static string sGetSkillDuration(int id) {
		return sGetJsonStr(KMulLanguageData.herosSkillDuration, id);
	}
	
	public static string sGetSkillExpert(int id) {
		return sGetJsonStr(KMulLanguageData.herosSkillExpertEffectDesc, id);
	}
	
	public static string sGetSkillLevelEffect(int id) {
		return sGetJsonStr(KMulLanguageData.herosSkillLevelEffectDesc, id);
	}
	
	public static string sGetStageName(int id) {
		return sGetJsonStr(KMulLanguageData.stagesName, id);
	}
	
	public static string sGetEnemyName(int id) {
		return sGetJsonStr(KMulLanguageData.enemiesName, id);
	}
	
	public static string sGetHelpTitle(int id) {
		return sGetJsonStr(KMulLanguageData.helpTitle, id);
	}
	
	public static string sGetHelpContent(int id) {
		return sGetJsonStr(KMulLanguageData.helpContent, id);
	}
	
	public static string sGetLodingHint(int id) {
		return sGetJsonStr(KMulLanguageData.loadingHint, id);
	}
	
	public static string sGetHeroComboSkillName(int id) {
		return sGetJsonStr(KMulLanguageData.heroCombineSkill, id);
	}
	
	public static string sGetWinWordText(int id) {
		return sGetJsonStr(KMulLanguageData.pkWinRoar, id);
	}
	
	public static string sGetPetSkillDesc(int id) {
		return sGetJsonStr(KMulLanguageData.petsSkillDesc, id);
	}

	public static string sGetPetSkillDuration(int id) {
		return sGetJsonStr(KMulLanguageData.petsSkillDuration, id);
	}

	/// <summary>
	/// Reads achievementsName, which LoadData fills from the "achievement_name" key.
	/// </summary>
	public static string sGetAchievementName(int id) {
		return sGetJsonStr(KMulLanguageData.achievementsName, id);
	}
}
