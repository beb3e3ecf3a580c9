/*
 * Models pet and battle skills, mission result popups and a four-country territory map built from
 * server JSON and static game tables. SKSkillPet.CreateSkill maps a pet skill id to a subclass and
 * runs Init, InitLater and InitTime in that order; each subclass then adjusts type and buff fields
 * and converts skill_data_s values into its own rates. CountryCache turns map JSON into
 * CountryArea objects, each holding CountryTown entries, and area control comes from summing town
 * scores per country. SKCountryAreaObj reads those areas, plus the cached area array in
 * Sky_Caches.country, to choose flag, town sprite and a blocked-road label.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

internal class SkillBaoZhu : SKSkill, IAttackUpRate
{
	public const int EXPERT_RATE = 0;

	public const int LEVEL_ATT = 0;

	public int throwBackRateInit;

	public int throwBackUpRate;

	public int throwBackMaxRate;

	/// <summary>
	/// Adds the expert bonus to rate and the level bonus to attPlus after the base class has filled
	/// the data arrays, so base.Init must run first.
	/// </summary>
	public override void Init(int id, int level, int[] skillExpert)
	{
		base.Init(id, level, skillExpert);
		type = 3;
		throwBackRateInit = KGameData.sJsObjData_GameStaticValues["SKILL_BOMB_INIT"].toInt();
		throwBackUpRate = KGameData.sJsObjData_GameStaticValues["SKILL_BOMB_INCRE"].toInt();
		throwBackMaxRate = KGameData.sJsObjData_GameStaticValues["SKILL_BOMB_MAX"].toInt();
		if (expert_level >= 0)
		{
			rate += expert_data_s[0];
		}
		if (level >= 1)
		{
			attPlus += level_data_s[0];
		}
	}

	/// <summary>
	/// The chance grows with time and is capped at throwBackMaxRate, e.g. init 10, increment 5,
	/// time 400000 gives 10 + 5*400000/100000 = 30. The roll succeeds when it is at most that
	/// value.
	/// </summary>
	public bool IsThrowBack(KUtil.KRandom rand, int time)
	{
		int num = throwBackRateInit + throwBackUpRate * time / 100000;
		num = Math.Min(num, throwBackMaxRate);
		if (rand.GetRand(100) <= num)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the percentage above 100, e.g. attPlus 130 gives 30.
	/// </summary>
	public int GetAttUpRate()
	{
		return attPlus - 100;
	}
}

internal class SkillShiXueZhou : SKSkill
{
	public const int SKILL_GET_RATE = 0;

	public const int EXPERT_GET_RATE = 0;

	public const int LEVEL_GET_RATE = 0;

	public int getRate;

	/// <summary>
	/// getRate sums the base, expert and level values. It stays unconverted until InitLater runs.
	/// </summary>
	public override void Init(int id, int level, int[] skillExpert)
	{
		base.Init(id, level, skillExpert);
		type = 0;
		buff_id = 24;
		getRate = skill_data_s[0];
		if (expert_level >= 0)
		{
			getRate += expert_data_s[0];
		}
		if (level >= 1)
		{
			getRate += level_data_s[0];
		}
	}

	/// <summary>
	/// Writes the summed rate back into skill_data_s[0] before converting getRate, so the stored
	/// data keeps the summed value while GetHP uses the converted one. Swapping these two lines
	/// would store the converted number instead.
	/// </summary>
	public override void InitLater()
	{
		base.InitLater();
		skill_data_s[0] = getRate;
		getRate = SKGameDefine.sRevertNum(getRate);
	}

	/// <summary>
	/// Percentage of the damage dealt, e.g. damage 200 with getRate 15 gives 30.
	/// </summary>
	public int GetHP(int damage)
	{
		return damage * getRate / 100;
	}
}
public class SKSkillPet : SKSkill
{
	public int animal_id;

	public int pet_skill_type;

	public int pet_skill_rare;

	/// <summary>
	/// Ids 0–35 come in groups spaced by 12, so id, id+12 and id+24 share one animal class. Note
	/// that 8 maps to monkey and 9 to chicken. Ids 60–62 build the fight skill and any other id
	/// builds the passive skill. The three init calls run in order on the new object.
	/// </summary>
	public static SKSkillPet CreateSkill(int id)
	{
		SKSkillPet sKSkillPet = null;
		switch (id)
		{
		case 0:
		case 12:
		case 24:
			sKSkillPet = new SKSkillPetMouse();
			break;
		case 1:
		case 13:
		case 25:
			sKSkillPet = new SKSkillPetBull();
			break;
		case 2:
		case 14:
		case 26:
			sKSkillPet = new SKSkillPetTiger();
			break;
		case 3:
		case 15:
		case 27:
			sKSkillPet = new SKSkillPetRabbit();
			break;
		case 4:
		case 16:
		case 28:
			sKSkillPet = new SKSkillPetDragon();
			break;
		case 5:
		case 17:
		case 29:
			sKSkillPet = new SKSkillPetSnake();
			break;
		case 6:
		case 18:
		case 30:
			sKSkillPet = new SKSkillPetHorse();
			break;
		case 7:
		case 19:
		case 31:
			sKSkillPet = new SKSkillPetSheep();
			break;
		case 9:
		case 21:
		case 33:
			sKSkillPet = new SKSkillPetChicken();
			break;
		case 8:
		case 20:
		case 32:
			sKSkillPet = new SKSkillPetMonkey();
			break;
		case 10:
		case 22:
		case 34:
			sKSkillPet = new SKSkillPetDog();
			break;
		case 11:
		case 23:
		case 35:
			sKSkillPet = new SKSkillPetPig();
			break;
		case 60:
		case 61:
		case 62:
			sKSkillPet = new SKSkillPetFight();
			break;
		default:
			sKSkillPet = new SKSkillPetPassive();
			break;
		}
		if (sKSkillPet != null)
		{
			sKSkillPet.Init(id);
			sKSkillPet.InitLater();
			sKSkillPet.InitTime();
		}
		return sKSkillPet;
	}

	public override int GetFXID()
	{
		return -1;
	}

	public virtual bool NeedRun()
	{
		return true;
	}

	/// <summary>
	/// Loads the row for this id from the pet skill table and resets buff fields to -1. Subclasses
	/// call this first and then override type, buff_id or buff_time. att_plus and rate pass through
	/// sScaleNum_S, and the array fields are parsed from strings by sGetDataArr_S.
	/// </summary>
	public virtual void Init(int id)
	{
		base.id = id;
		type = 2;
		buff_id = -1;
		buff_time = -1;
		JsonData jsonData = KGameData.sJSData_PetSkillData[id];
		name = KMulLanguage.sGetPetSkillName(id);
		animal_id = jsonData["animal_id"].toInt();
		pet_skill_type = jsonData["skill_type"].toInt();
		pet_skill_rare = jsonData["rare"].toInt();
		attPlus = SKGameDefine.sScaleNum_S(jsonData["att_plus"].toInt());
		rate = SKGameDefine.sScaleNum_S(jsonData["rate"].toInt());
		trigger_info = jsonData["trigger_info"].toString();
		skill_data_s = sGetDataArr_S(jsonData["skill_data"].toString());
		skill_info = KMulLanguage.sGetPetSkillDesc(id);
		buff_data_s = sGetDataArr_S(jsonData["buff_data"].toString());
		buff_info = KMulLanguage.sGetPetSkillDuration(id);
	}

	/// <summary>
	/// Picks the icon name. A real animal_id gives "pet_skill_&lt;id&gt;". Otherwise a skill type
	/// of -100 gives "fight" and any other type gives "skill_&lt;type&gt;".
	/// </summary>
	public string GetSpriteName()
	{
		string empty = string.Empty;
		empty = ((animal_id != -1) ? ("pet_skill_" + animal_id) : ((pet_skill_type == -100) ? "fight" : ("skill_" + pet_skill_type)));
		return empty;
	}

	public int GetRare()
	{
		return pet_skill_rare;
	}

	/// <summary>
	/// Builds the tooltip from up to six sections in a fixed order and skips any getter that
	/// returns null. Each value is wrapped in the yellow colour code and closed with "[-]", and a
	/// blank line follows each section.
	/// </summary>
	public override string GetSkillDesc()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty);
		string attPlus = GetAttPlus();
		if (attPlus != null)
		{
			stringBuilder.Append(KMulLanguage.sGetText("S_SKILL_DAMAGE") + ":").Append(KGameDefine.YELLOW_WORD)
				.Append(attPlus)
				.Append("[-]\n\n");
		}
		string triggerInfo = GetTriggerInfo();
		if (triggerInfo != null)
		{
			stringBuilder.Append(KMulLanguage.sGetText("S_SKILL_TRIGGER") + ":").Append(KGameDefine.YELLOW_WORD)
				.Append(triggerInfo)
				.Append("[-]\n\n");
		}
		string rate = GetRate();
		if (rate != null)
		{
			stringBuilder.Append(KMulLanguage.sGetText("S_SKILL_RATE") + ":").Append(KGameDefine.YELLOW_WORD)
				.Append(rate)
				.Append("[-]\n\n");
		}
		string sP = GetSP();
		if (sP != null)
		{
			stringBuilder.Append(KMulLanguage.sGetText("S_SKILL_SP_COST") + ":").Append(KGameDefine.YELLOW_WORD)
				.Append(sP)
				.Append("[-]\n\n");
		}
		string skillInfo = GetSkillInfo();
		if (skillInfo != null)
		{
			stringBuilder.Append(KMulLanguage.sGetText("S_SKILL_EFFECT") + ":").Append(KGameDefine.YELLOW_WORD)
				.Append(skillInfo)
				.Append("[-]\n\n");
		}
		string buffInfo = GetBuffInfo();
		if (buffInfo != null)
		{
			stringBuilder.Append(KMulLanguage.sGetText("S_SKILL_DURA_TIME") + ":").Append(KGameDefine.YELLOW_WORD)
				.Append(buffInfo)
				.Append("[-]\n\n");
		}
		return stringBuilder.ToString();
	}
}
internal class SKSkillPetMouse : SKSkillPet
{
	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
	}

	/// <summary>
	/// Halves the attack with a shift, rounding down, e.g. 75 gives 37.
	/// </summary>
	public int GetRecover(int attack)
	{
		return attack >> 1;
	}
}
internal class SKSkillPetBull : SKSkillPet
{
	/// <summary>
	/// The stun buff lasts for skill_data_s[0], read from the skill data rather than the buff data.
	/// </summary>
	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
		buff_id = 2;
		buff_time = skill_data_s[0];
	}

	public override SKBuff CreateBuff()
	{
		return new SKBuffYunXuan(buff_id, buff_time);
	}
}
internal class SKSkillPetTiger : SKSkillPet, IAttackUpRate
{
	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
	}

	public int GetAttUpRate()
	{
		return attPlus - 100;
	}
}
internal class SKSkillPetRabbit : SKSkillPet
{
	public int healthUp;

	public override int GetFXID()
	{
		return 18;
	}

	public override bool NeedRun()
	{
		return false;
	}

	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
		// Converted once at init, so GetHealthUp only does integer math, e.g. hpMax 1000 with
		// healthUp 20 gives 200.
		healthUp = SKGameDefine.sRevertNum(skill_data_s[0]);
	}

	public int GetHealthUp(int hpMax)
	{
		return hpMax * healthUp / 100;
	}
}
internal class SKSkillPetDragon : SKSkillPet, ICheckBuff
{
	public int damageRate;

	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
		// The raw value is multiplied by 100 before sRevertNum converts it, unlike the other pet
		// skills.
		damageRate = SKGameDefine.sRevertNum(skill_data_s[0] * 100);
		buff_id = 12;
	}

	public override SKBuff CreateBuff()
	{
		return new SKBuffBingDong(buff_id, buff_time, damageRate);
	}

	/// <summary>
	/// Blocks the trigger while the opponent already carries this buff id. A null opponent list
	/// allows it.
	/// </summary>
	public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
	{
		if (opBuffList != null && opBuffList.ContainsKey(buff_id))
		{
			return false;
		}
		return true;
	}
}
internal class SKSkillPetSnake : SKSkillPet, ICheckBuff
{
	public int downRate;

	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
		buff_id = 21;
		downRate = SKGameDefine.sRevertNum(skill_data_s[0]);
	}

	public override SKBuff CreateBuff()
	{
		return new SKBuffDu(buff_id, buff_time, downRate);
	}

	public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
	{
		if (opBuffList != null && opBuffList.ContainsKey(buff_id))
		{
			return false;
		}
		return true;
	}
}
internal class SKSkillPetHorse : SKSkillPet
{
	public override int GetFXID()
	{
		return 40;
	}

	public override void Init(int id)
	{
		base.Init(id);
		type = 1;
	}
}
internal class SKSkillPetSheep : SKSkillPet, ICheckBuff
{
	public override int GetFXID()
	{
		return 21;
	}

	public override bool NeedRun()
	{
		return false;
	}

	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
	}

	/// <summary>
	/// Triggers only when the skill's own side has at least one debuff. An empty list returns false
	/// early. selfBuffList must not be null.
	/// </summary>
	public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
	{
		if (selfBuffList.Count == 0)
		{
			return false;
		}
		foreach (KeyValuePair<int, SKBuff> selfBuff in selfBuffList)
		{
			if (selfBuff.Value.isDebuff)
			{
				return true;
			}
		}
		return false;
	}
}
internal class SKSkillPetMonkey : SKSkillPet
{
	public int spUp;

	public override int GetFXID()
	{
		return 18;
	}

	public override bool NeedRun()
	{
		return false;
	}

	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
		spUp = SKGameDefine.sRevertNum(skill_data_s[0]);
	}

	/// <summary>
	/// Integer percentage of max SP, e.g. spMax 300 with spUp 10 gives 30.
	/// </summary>
	public int GetSpUp(int spMax)
	{
		return spMax * spUp / 100;
	}
}
internal class SKSkillPetChicken : SKSkillPet, ICheckBuff
{
	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
		buff_id = 20;
		// Unlike the bull, the duration comes from buff_data_s[0].
		buff_time = buff_data_s[0];
	}

	public override SKBuff CreateBuff()
	{
		return new SKBuffFengZhouShu(buff_id, buff_time);
	}

	public bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList)
	{
		if (opBuffList != null && opBuffList.ContainsKey(buff_id))
		{
			return false;
		}
		return true;
	}
}
internal class SKSkillPetDog : SKSkillPet, IAttackUpRate
{
	public override void Init(int id)
	{
		base.Init(id);
		type = 1;
	}

	public int GetAttUpRate()
	{
		return attPlus - 100;
	}
}
internal class SKSkillPetPig : SKSkillPet
{
	public int hpRate;

	public override int GetFXID()
	{
		return 29;
	}

	public override void Init(int id)
	{
		base.Init(id);
		type = 1;
		hpRate = SKGameDefine.sRevertNum(skill_data_s[0]);
	}

	/// <summary>
	/// Integer percentage of max HP, e.g. hpMax 2000 with hpRate 5 gives 100.
	/// </summary>
	public int GetHp(int hpMax)
	{
		return hpMax * hpRate / 100;
	}
}
internal class SKSkillPetFight : SKSkillPet
{
	public override void Init(int id)
	{
		base.Init(id);
		type = 0;
	}
}
internal class SKSkillPetPassive : SKSkillPet
{
	public int data;

	public override void Init(int id)
	{
		base.Init(id);
		// Keeps only the first converted skill_data_s value. Type stays at the base value 2.
		data = SKGameDefine.sRevertNum(skill_data_s[0]);
	}
}
public class ResultDataObj : MonoBehaviour
{
	/// <summary>
	/// Enum values from Gold through ExpeditionPoint index spriteNameArr by position. Text and
	/// Normal have no icon.
	/// </summary>
	public enum TYPE
	{
		Gold,
		Money,
		Exp,
		AP,
		PetFood,
		HeroPoint,
		FamePoint,
		ExpeditionPoint,
		Text,
		Normal
	}

	public const float INTEVAL_HEIGHT = 42f;

	public const float spriteScaleHeight = 40f;

	public UISprite bg;

	public UISprite sprit;

	public UILabel labelLeft;

	public UILabel labelRight;

	public UILabel labelCenter;

	private string[] spriteNameArr = new string[8] { "item_icon_gold", "item_icon_money", "item_icon_ap", "item_icon_exp", "food_2", "hero_soul_point", "item_icon_fame", "expedition_coin" };

	/// <summary>
	/// Text shows only the centre label, and Normal expects data to be a string[] with two entries
	/// for the left and right labels. Every other type shows an icon plus the right label. Any
	/// exception inside is caught and ignored, so a bad payload leaves the widgets partly set.
	/// </summary>
	public void Init(ResultData data)
	{
		try
		{
			if (data.type == TYPE.Text)
			{
				sprit.gameObject.SetActive(false);
				bg.gameObject.SetActive(false);
				labelRight.gameObject.SetActive(false);
				labelCenter.gameObject.SetActive(true);
				labelCenter.text = data.data.ToString();
			}
			else if (data.type == TYPE.Normal)
			{
				sprit.gameObject.SetActive(false);
				labelLeft.gameObject.SetActive(true);
				string[] array = (string[])data.data;
				labelLeft.text = array[0];
				labelRight.text = array[1];
			}
			else
			{
				int num = (int)data.type;
				sprit.spriteName = spriteNameArr[num];
				// MakePixelPerfect sets the native scale first. The height is then fixed at 40 and
				// the width keeps the aspect ratio, e.g. a native 80x20 becomes 160x40. The local
				// named y holds the x scale.
				sprit.MakePixelPerfect();
				Vector3 localScale = sprit.gameObject.transform.localScale;
				float y = spriteScaleHeight * localScale.x / localScale.y;
				sprit.gameObject.transform.localScale = new Vector3(y, spriteScaleHeight, 1f);
				labelRight.text = data.data.ToString();
			}
		}
		catch (Exception)
		{
		}
	}
}
public class ResultData
{
	public ResultDataObj.TYPE type;

	public object data;

	public ResultData(ResultDataObj.TYPE type, object data)
	{
		this.type = type;
		this.data = data;
	}
}
public class SKResultMission : MonoBehaviour
{
	public SKStarFX winStarFX;

	public GameObject[] loseStarArr;

	public UILabel labelType;

	private CallBackResult callBack;

	private JsonData result;

	public float intevalWith = 100f;

	/// <summary>
	/// On a win, the star effect plays after 0.3s and the callback fires 0.5s after that through
	/// Invoke by method name, so ActionStart and ActionEnd must keep their names. On a loss, the
	/// stars are laid out and the callback fires at once. A diff of 1 shows two stars and anything
	/// else shows one.
	/// </summary>
	public void InitAndStart(JsonData resultData, CallBackResult callBack)
	{
		base.gameObject.SetActive(true);
		result = resultData;
		this.callBack = callBack;
		bool flag = resultData["is_win"].toBool();
		int num = resultData["diff"].toInt();
		int stars = 1;
		if (num == 1)
		{
			stars = 2;
			labelType.text = "困难";
			labelType.color = new Color(1f, 0.141f, 0.141f);
		}
		else
		{
			stars = 1;
			labelType.text = "简单";
			labelType.color = new Color(0.337f, 1f, 0.69f);
		}
		if (flag)
		{
			winStarFX.gameObject.SetActive(true);
			winStarFX.Init(stars);
			Invoke("ActionStart", 0.3f);
			return;
		}
		// Centres the stars around x = 0, e.g. 2 stars with a spacing of 100 start at -50 and sit
		// at -50 and 50.
		float num2 = (1 - stars) * intevalWith / 2f;
		for (int i = 0; i < stars; i++)
		{
			loseStarArr[i].SetActive(true);
			loseStarArr[i].transform.localPosition = new Vector3(num2 + intevalWith * i, 0f);
		}
		ActionEnd();
	}

	public void ActionStart()
	{
		winStarFX.Play();
		Invoke("ActionEnd", 0.5f);
	}

	public void ActionEnd()
	{
		callBack(result);
	}
}
public class CountryArea
{
	public const int AREA_BIG_TOWN_COUNT = 5;

	public const int AREA_SMALL_TOWN_COUNT = 3;

	public int area_id;

	public int area_type;

	public int country_id;

	public CountryTown[] townArr;

	/// <summary>
	/// Each town_arr entry is a comma-separated string parsed by CountryTown. townArr stays null
	/// when the key is absent. InitTown checks for null, but the scoring methods index townArr
	/// directly.
	/// </summary>
	public CountryArea(JsonData json)
	{
		area_id = json["area_id"].toInt();
		area_type = json["area_type"].toInt();
		country_id = json["country_id"].toInt();
		if (!json.Contains("town_arr"))
		{
			return;
		}
		int count = json["town_arr"].Count;
		townArr = new CountryTown[count];
		for (int i = 0; i < count; i++)
		{
			townArr[i] = new CountryTown(json["town_arr"][i].toString());
		}
	}

	public virtual void InitTown(int id, CountryTown town)
	{
		if (townArr != null && id < townArr.Length)
		{
			townArr[id] = town;
		}
	}

	/// <summary>
	/// A main-town area belongs to its country outright. Otherwise it returns a country only when
	/// every town has the same non-negative owner, and any unowned town or second owner gives -1.
	/// </summary>
	public virtual int GetBelongCountry()
	{
		int result = -1;
		if (area_type == 2)
		{
			return country_id;
		}
		for (int i = 0; i < townArr.Length; i++)
		{
			if (townArr[i].country_id <= -1)
			{
				return -1;
			}
			if (result == -1)
			{
				result = townArr[i].country_id;
			}
			else if (result != townArr[i].country_id)
			{
				return -1;
			}
		}
		return result;
	}

	/// <summary>
	/// True when any country owns at least one town here. This makes it false only when no town has
	/// an owner.
	/// </summary>
	public bool IsFightArea()
	{
		int[] countryScoreArr = GetCountryScoreArr();
		for (int i = 0; i < countryScoreArr.Length; i++)
		{
			if (countryScoreArr[i] > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsCountryMainTown()
	{
		if (area_type == 2)
		{
			return true;
		}
		return false;
	}

	public string GetCountryMainTownName()
	{
		if (area_type != 2)
		{
			return string.Empty;
		}
		return KGameDefine.COUNTRY_NAME_FULL[country_id];
	}

	public string GetAreaNameBase()
	{
		return KGameData.sJsData_CountryArea[area_id]["name"].toString();
	}

	public string GetAreaName()
	{
		return KGameData.sJsData_CountryArea[area_id]["name"].toString() + "领土";
	}

	public string GetAreaReward()
	{
		if (KGameData.sJsData_CountryArea[area_id]["town_big_gold"].toInt() > 0)
		{
			return "元宝奖励";
		}
		return "银两奖励";
	}

	/// <summary>
	/// Four slots indexed by country id, each summing the scores of that country's towns. Towns
	/// with a negative owner are skipped.
	/// </summary>
	public int[] GetCountryScoreArr()
	{
		int[] array = new int[4];
		for (int i = 0; i < townArr.Length; i++)
		{
			int num = townArr[i].country_id;
			if (num >= 0)
			{
				array[num] += townArr[i].GetScore();
			}
		}
		return array;
	}

	public int GetTotalScore()
	{
		int num = 0;
		for (int i = 0; i < townArr.Length; i++)
		{
			num += townArr[i].GetScore();
		}
		return num;
	}

	/// <summary>
	/// Returns {country, percent} for the first country holding more than half the area's total
	/// score, using integer division. For example, 4 of 6 points gives {id, 66}, while an even
	/// split gives null. Main-town areas report 100 for their own country.
	/// </summary>
	public int[] GetControlCountryData()
	{
		if (area_type == 2)
		{
			return new int[2] { country_id, 100 };
		}
		int totalScore = GetTotalScore();
		int[] countryScoreArr = GetCountryScoreArr();
		for (int i = 0; i < countryScoreArr.Length; i++)
		{
			int num = 100 * countryScoreArr[i] / totalScore;
			if (num > 50)
			{
				return new int[2] { i, num };
			}
		}
		return null;
	}

	public int GetControlCountryID()
	{
		int[] controlCountryData = GetControlCountryData();
		if (controlCountryData == null)
		{
			return -1;
		}
		return controlCountryData[0];
	}

	/// <summary>
	/// True when any neighbour listed in the static around_arr is controlled by the given country.
	/// </summary>
	public bool CanBeBattleByCountry(int country_id, CountryArea[] areaArr)
	{
		if (areaArr == null)
		{
			return false;
		}
		JsonData countryAround = GetCountryAround(area_id);
		for (int i = 0; i < countryAround.Count; i++)
		{
			if (areaArr[countryAround[i].toInt()].GetControlCountryID() == country_id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Depth-first search over around_arr. The destination is reached regardless of owner, but
	/// every area passed through must be controlled by country_id. routeList acts as the visited
	/// set and keeps growing across the search, so the caller passes a fresh list. ChangeLineColor
	/// is called for each edge examined, before the recursion.
	/// </summary>
	public bool CanBattleArea(int country_id, int dest_area_id, CountryArea[] areaArr, List<int> routeList)
	{
		if (area_id == dest_area_id)
		{
			return true;
		}
		routeList.Add(area_id);
		int controlCountryID = GetControlCountryID();
		if (controlCountryID != country_id)
		{
			return false;
		}
		JsonData countryAround = GetCountryAround(area_id);
		int count = countryAround.Count;
		for (int i = 0; i < count; i++)
		{
			int num = countryAround[i].toInt();
			SKCountryMain.GetInst().ChangeLineColor(country_id, area_id, num);
			if (!routeList.Contains(num) && areaArr[num].CanBattleArea(country_id, dest_area_id, areaArr, routeList))
			{
				return true;
			}
		}
		return false;
	}

	public static JsonData GetCountryAround(int area_id)
	{
		return KGameData.sJsData_CountryArea[area_id]["around_arr"];
	}

	/// <summary>
	/// Pads to two digits, e.g. 7 gives "07" and 12 gives "12".
	/// </summary>
	public static string GetStringID(int area_id)
	{
		if (area_id >= 10)
		{
			return area_id.ToString("00");
		}
		return "0" + area_id;
	}
}
public class CountryCache : KCacheBase
{
	public JsonData country_users_status;

	public CountryUser user_data;

	public JsonData country_area_status;

	public CountryArea[] mapAreaArr;

	public string countryRule;

	/// <summary>
	/// Each key is optional and only the keys present overwrite the cached fields. map_data
	/// rebuilds the whole area array.
	/// </summary>
	public void InitData(JsonData jsonData)
	{
		if (jsonData.Contains("country_users_status"))
		{
			country_users_status = jsonData["country_users_status"];
		}
		if (jsonData.Contains("user_data"))
		{
			user_data = new CountryUser(jsonData["user_data"]);
		}
		if (jsonData.Contains("country_area_status"))
		{
			country_area_status = jsonData["country_area_status"];
		}
		if (jsonData.Contains("map_data"))
		{
			JsonData jsonData2 = jsonData["map_data"];
			mapAreaArr = new CountryArea[jsonData2.Count];
			for (int i = 0; i < jsonData2.Count; i++)
			{
				mapAreaArr[i] = new CountryArea(jsonData2[i]);
			}
		}
		if (jsonData.Contains("country_rule"))
		{
			countryRule = jsonData["country_rule"].toString();
		}
	}

	/// <summary>
	/// True when no user data is cached or the user has no country.
	/// </summary>
	public bool IsOpenStart()
	{
		if (user_data != null)
		{
			if (user_data.NoCountry())
			{
				return true;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Always allocates four slots, one per country entry. Slots beyond the number of status
	/// entries stay null.
	/// </summary>
	public CountryData[] GetCountryDataArr()
	{
		if (country_area_status == null)
		{
			return null;
		}
		CountryData[] array = new CountryData[4];
		for (int i = 0; i < country_area_status.Count; i++)
		{
			array[i] = new CountryData(country_area_status[i].toString());
		}
		return array;
	}

	public CountryUser GetCurUser()
	{
		return user_data;
	}

	public CountryArea[] GetCountryAreaArr()
	{
		return mapAreaArr;
	}

	public void Release()
	{
		country_users_status = null;
		user_data = null;
		country_area_status = null;
		mapAreaArr = null;
	}

	public override void UpdateComponets()
	{
	}
}
public class CountryData
{
	public int country_id;

	public int area_big_count;

	public int area_small_count;

	public int area_fight_count;

	public int town_count;

	public CountryData(int country_id)
	{
		this.country_id = country_id;
		area_big_count = 0;
		area_small_count = 0;
		area_fight_count = 0;
		town_count = 0;
	}

	/// <summary>
	/// Expects at least five comma-separated integers in the order id, big, small, fight, town
	/// count.
	/// </summary>
	public CountryData(string data)
	{
		int[] array = SKUtils.Explode(",", data);
		country_id = array[0];
		area_big_count = array[1];
		area_small_count = array[2];
		area_fight_count = array[3];
		town_count = array[4];
	}
}
public class CountryTown
{
	public const int BIG_TOWN_SCORE = 2;

	public const int SMALL_TOWN_SCORE = 1;

	public int area_id;

	public int town_id;

	public int town_type;

	public int country_id;

	public long char_uid;

	public int status;

	/// <summary>
	/// Expects six comma-separated fields in the order area, town, type, country, character uid,
	/// status.
	/// </summary>
	public CountryTown(string data)
	{
		string[] array = data.Split(',');
		area_id = int.Parse(array[0]);
		town_id = int.Parse(array[1]);
		town_type = int.Parse(array[2]);
		country_id = int.Parse(array[3]);
		char_uid = long.Parse(array[4]);
		status = int.Parse(array[5]);
	}

	/// <summary>
	/// Type 0 scores 2 and matches BIG_TOWN_SCORE. Every other type scores 1.
	/// </summary>
	public int GetScore()
	{
		if (town_type == 0)
		{
			return 2;
		}
		return 1;
	}

	public bool IsSameCountry(int id)
	{
		return country_id == id;
	}

	public bool IsNpc()
	{
		return char_uid < 0;
	}

	public int GetShowCount()
	{
		if (town_type == 0)
		{
			return 1;
		}
		return 3;
	}
}
public class CountryUser : IComparable
{
	public long char_uid;

	public int country_id;

	public int official;

	public int feat_cur;

	public int feat_max;

	public int att_count;

	public int next_att_time;

	public int buy_count;

	public int pos_area_id;

	public int pos_town_id;

	public int enter_time;

	public int leave_time;

	public int last_country_id;

	public string fair_data;

	public string official_plus;

	public string char_name;

	public CountryUser(JsonData json)
	{
		char_uid = json["char_uid"].toLong();
		country_id = json["country_id"].toInt();
		official = json["official"].toInt();
		feat_cur = json["feat_cur"].toInt();
		feat_max = json["feat_max"].toInt();
		att_count = json["att_count"].toInt();
		// Stores the time the next attack becomes allowed, which is the last attack time plus the
		// static cooldown.
		next_att_time = json["att_time"].toInt() + KGameData.sJsObjData_GameStaticValues["COUNTRY_BATTLE_CD"].toInt();
		buy_count = json["buy_count"].toInt();
		pos_area_id = json["pos_area_id"].toInt();
		pos_town_id = json["pos_town_id"].toInt();
		enter_time = json["enter_time"].toInt();
		leave_time = json["leave_time"].toInt();
		last_country_id = json["last_country_id"].toInt();
		if (json.Contains("fair_data"))
		{
			fair_data = json["fair_data"].toString();
		}
		if (json.Contains("official_plus"))
		{
			official_plus = json["official_plus"].toString();
		}
		if (json.Contains("char_name"))
		{
			char_name = json["char_name"].toString();
		}
	}

	public bool HasBattleCount()
	{
		return att_count > 0;
	}

	/// <summary>
	/// True once the stored next-attack time has passed.
	/// </summary>
	public bool IsBattleCoolDown()
	{
		return next_att_time < XSGameUtil.sGetNowTimestamp();
	}

	public bool HasTown()
	{
		return pos_area_id > -1 && pos_town_id > -1;
	}

	public string GetOfficialName()
	{
		if (official <= 0)
		{
			return "无";
		}
		return KGameData.sJsData_CountryOfficial[official]["name"].toString();
	}

	public string GetControlTownAreaName()
	{
		if (HasTown())
		{
			return KGameData.sJsData_CountryArea[pos_area_id]["name"].toString();
		}
		return "无";
	}

	public string GetFairPlus()
	{
		if (fair_data.Equals("-1"))
		{
			return "无";
		}
		return SKHeroData.GetEquipWordInfo(fair_data);
	}

	public string GetOfficialPlus()
	{
		if (official_plus.Equals("-1"))
		{
			return "无";
		}
		return SKHeroData.GetEquipWordInfo(official_plus);
	}

	/// <summary>
	/// Orders by official rank in descending order, so higher ranks sort first. Equal ranks compare
	/// as 0.
	/// </summary>
	public int CompareTo(object obj)
	{
		CountryUser countryUser = (CountryUser)obj;
		if (official > countryUser.official)
		{
			return -1;
		}
		if (official == countryUser.official)
		{
			return 0;
		}
		return 1;
	}

	public bool NoCountry()
	{
		return country_id < 0;
	}

	/// <summary>
	/// Remaining seconds, clamped at 0, e.g. enter 1000, cooldown 3600 and now 2000 give 2600.
	/// </summary>
	public int GetChangeCountryCD()
	{
		int num = KGameData.sJsObjData_GameStaticValues["COUNTRY_CHANGE_CD"].toInt();
		int num2 = enter_time + num - KDateUtil.sGetNowTimestamp();
		return (num2 > 0) ? num2 : 0;
	}

	/// <summary>
	/// Returns 0 when there is no previous country. Otherwise it returns the timestamp at which
	/// re-entry opens.
	/// </summary>
	public int GetLastCountryEnterTime()
	{
		if (last_country_id < 0)
		{
			return 0;
		}
		return leave_time + KGameData.sJsObjData_GameStaticValues["COUNTRY_CHANGE_OLD_CD"].toInt();
	}

	public int GetChangeCountryCost()
	{
		return KGameData.sJsData_CountryOfficial[official]["change_cost_rate"].toInt() * ValvaVio_Caches.sCharData.mLevel;
	}

	/// <summary>
	/// Allowed purchases are the VIP level's country_count minus level 0's, e.g. 8 minus 5 allows 3
	/// purchases.
	/// </summary>
	public bool CanBuyCount()
	{
		int mVipLevel = ValvaVio_Caches.sKCharInfo.mVipLevel;
		int num = KGameData.sJSData_VipData[mVipLevel]["country_count"].toInt() - KGameData.sJSData_VipData[0]["country_count"].toInt();
		if (buy_count < num)
		{
			return true;
		}
		return false;
	}

	public int GetVipBuyCount()
	{
		int mVipLevel = ValvaVio_Caches.sKCharInfo.mVipLevel;
		int num = KGameData.sJSData_VipData[mVipLevel]["country_count"].toInt() - KGameData.sJSData_VipData[0]["country_count"].toInt();
		return num - buy_count;
	}

	public bool CanBuyClear()
	{
		int mVipLevel = ValvaVio_Caches.sKCharInfo.mVipLevel;
		int num = KGameData.sJSData_VipData[mVipLevel]["country_cd"].toInt();
		if (num >= 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The cost rises by 5 per purchase, e.g. 5, 10, 15 for buy_count 0, 1, 2.
	/// </summary>
	public int GetBuyCountCost()
	{
		return 5 + 5 * buy_count;
	}

	public int GetHomeAreaId()
	{
		return country_id + 36;
	}

	public static int GetBuyClearCost()
	{
		return KGameData.sJsObjData_GameStaticValues["COUNTRY_BATTLE_CD_CLEAR"].toInt();
	}
}
public class SKCountryAreaObj : MonoBehaviour
{
	public UISprite town;

	public UISprite flag;

	public UILabel name;

	private UILabel breakInfo;

	private CountryArea area;

	private CommCallbackSysObj _callBack;

	private void Awake()
	{
		UIEventListener.Get(base.gameObject).onClick = OnClik;
	}

	public void OnClik(GameObject obj)
	{
		if (_callBack != null)
		{
			_callBack(area);
		}
	}

	/// <summary>
	/// Flags 0–3 follow the controlling country. An uncontrolled area shows one of two sprites
	/// depending on IsFightArea. The town sprite and scale depend on area_type, with 1, 0 and every
	/// other value sized in that order.
	/// </summary>
	public void Init(CountryArea area, CommCallbackSysObj callback)
	{
		this.area = area;
		_callBack = callback;
		int num = area.GetControlCountryID();
		switch (num)
		{
		case 0:
			flag.spriteName = "shu_f";
			break;
		case 1:
			flag.spriteName = "wu_f";
			break;
		case 2:
			flag.spriteName = "wei_f";
			break;
		case 3:
			flag.spriteName = "qun_f";
			break;
		default:
			flag.spriteName = ((!area.IsFightArea()) ? "huang_f" : "zhaizhan");
			break;
		}
		if (area.area_type == 1)
		{
			town.spriteName = "small_town";
			town.gameObject.transform.localScale = new Vector3(100f, 70f, 1f);
		}
		else if (area.area_type == 0)
		{
			town.spriteName = "big_town";
			town.gameObject.transform.localScale = new Vector3(110f, 90f, 1f);
		}
		else
		{
			town.spriteName = "big_town";
			town.gameObject.transform.localScale = new Vector3(120f, 100f, 1f);
		}
		name.text = area.GetAreaNameBase();
		// Adds a red note for a controlled, non-main area that none of its neighbours' controllers
		// match. This needs the area array already cached in Sky_Caches.country.
		if (num >= 0 && !area.IsCountryMainTown() && !area.CanBeBattleByCountry(num, Sky_Caches.country.GetCountryAreaArr()))
		{
			name.text = area.GetAreaNameBase() + "\n[ff0000](道路阻断)[-]";
		}
	}
}
