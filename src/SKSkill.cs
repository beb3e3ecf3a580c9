/*
 * Describes a hero skill whose numbers come from the skill data table, are adjusted by level, and
 * become both battle values and description text. CreateSkill maps an id to a subclass and then
 * calls Init, InitLater and InitTime in that order. In Init, subclasses read their own entries
 * from the parsed data arrays and add level bonuses. In InitLater they write the final values back
 * into those arrays before converting their fields. The Get*Info methods rebuild text by putting
 * array values into the '#' placeholders of localized strings, and GetSkillDesc joins them into
 * one colored description, while CanPlay, CreateBuff and Reset work on the live values in battle.
 */
using LitJson;
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Also serves every id without a subclass; for those the base Init gives type 6, no buff and no
/// extra rules.
/// </summary>
public class SKSkill : ISkillFXGetID, ISkillCreateBuff
{
    /// <summary>
    /// Divisor for level bonuses: at level 4 a level_data entry counts in full, at level 2 half of
    /// it.
    /// </summary>
    public const int LEVEL_MAX = 4;
    /// <summary>
    /// Divisor for expert bonuses, used with plus 1, so expert level 4 gives (4 + 1) / 5, the full
    /// entry.
    /// </summary>
    public const int EXPERT_LEVEL_MAX = 5;

    public int id;
    public int level;     
    public int expert_level; 
    
    /// <summary>
    /// -1 means the skill creates no buff; CreateBuff and InitTime both test for it.
    /// </summary>
    public int buff_id;   
    public int buff_time; 

    public string name;  
    public int kind;
    public int type;     
    public int attPlus;  
    public int rate;
    /// <summary>
    /// Copy of rate taken at the end of InitLater; Reset restores rate from it and GetRate displays
    /// it.
    /// </summary>
    protected int _rate;
    public int sp;

    public string trigger_info;

    public int[] skill_data_s; 
    public string skill_info; 

    public int[] buff_data_s; 
    public string buff_info;

    public int[] expert_data_s; 
    public string expert_info;

    public int[] level_data_s;
    public string level_info; 


    public SKSkill()
    {
     
    }

    /// <summary>
    /// Ids 0 to 39 get their own subclass and any other id gets a plain SKSkill; the id must still
    /// have a row in KGameData.sJSData_SkillData, which Init reads. The three init calls must run
    /// in this order: InitLater works on the values Init settled, and InitTime converts the
    /// buff_time that both have fixed.
    /// </summary>
    public static SKSkill CreateSkill(int id, int level, int[] skillExpert)
    {
        SKSkill skill = null;
        switch (id)
        {
            case 0:
                skill = new SkillHuoQiuShu();
                break;
            case 1:
                skill = new SkillPiLiZhang();
                break;
            case 2:
                skill = new SkillShanDianShu();
                break;
            case 3:
                skill = new SkillFengRenShu();
                break;
            case 4:
                skill = new SkillWuShengFuTi();
                break;
            case 5:
                skill = new SkillQianKunYiJi();
                break;
            case 6:
                skill = new SkillLieFengShu();
                break;
            case 7:
                skill = new SkillXueYinShu();
                break;
            case 8:
                skill = new SkillXuMoShu();
                break;
            case 9:
                skill = new SkillYiXingHuanYing();
                break;
            case 10:
                skill = new SkillGangLeiHuTi();
                break;
            case 11:
                skill = new SkillJinZhongZhao();
                break;
            case 12:
                skill = new SkillPaoXiao();
                break;
            case 13:
                skill = new SkillJingJiJia();
                break;
            case 14:
                skill = new SkillFanJi();
                break;
            case 15:
                skill = new SkillXianZhangShu();
                break;
            case 16:
                skill = new SkillCanYingShu();
                break;
            case 17:
                skill = new SkillBaGuaDun();
                break;
            case 18:
                skill = new SkillHuiChunShu();
                break;
            case 19:
                skill = new SkillChiYanDun();
                break;
            case 20:
                skill = new SkillFuSuShu();
                break;
            case 21:
                skill = new SkillJingXinShu();
                break;
            case 22:
                skill = new SkillQiXingJianZhen();
                break;
            case 23:
                skill = new SkillLiuShaShu();
                break;
            case 24:
                skill = new SkillLieYangShu();
                break;
            case 25:
                skill = new SkillShiMoShu();
                break;
            case 26:
                skill = new SkillGuWu();
                break;
            case 27:
                skill = new SkillShuangDongShu();
                break;
            case 28:
                skill = new SkillXueZhiKuangBao();
                break;
            case 29:
                skill = new SkillNiePan();
                break;
            case 30:
                skill = new SkillZuZhouZhiShang();
                break;
            case 31:
                skill = new SkillWuLeiHongDing();
                break;
            case 32:
                skill = new SkillQiQingZhou();
                break;
            case 33:
                skill = new SkillJiu();
                break;
            case 34:
                skill = new SkillGuDuShu();
                break;
            case 35:
                skill = new SkillXuRuo();
                break;
            case 36:
                skill = new SkillFengZhouShu();
                break;
            case 37:
                skill = new SkillWuDuShu();
                break;
            case 38:
                skill = new SkillBaoZhu();
                break;
            case 39:
                skill = new SkillShiXueZhou();
                break;
            default:
                skill = new SKSkill();
                break;
        }
        if(skill != null)
        {
            skill.Init(id, level, skillExpert);
            skill.InitLater();
            skill.InitTime();
        }     
        return skill;
    }

    public virtual int GetFXBuffID()
    {
        return buff_id;
    }

    public virtual int GetFXID()
    {
        return id;
    }     

    /// <summary>
    /// Fills the common fields from the skill data row for id. buff_id and buff_time start at -1
    /// and type at 6, and subclasses override them after calling this.
    /// </summary>
    public virtual void Init(int id, int level, int[] skillExpert)
    {
        this.id = id;
        this.type = 6;
        this.level = level;
        this.buff_id = -1;
        this.buff_time = -1;

        JsonData data = KGameData.sJSData_SkillData[id];
        this.name = KMulLanguage.sGetHeroSkillName(id);
        this.kind = data["kind"].toInt();
        this.expert_level = -1;

        // Until InitLater these three hold sScaleNum_S output; subclass Init adds entries of the
        // parsed data arrays to them before InitLater applies sRevertNum.
        attPlus = SKGameDefine.sScaleNum_S(data["att_plus"].toInt());
        rate = SKGameDefine.sScaleNum_S(data["rate"].toInt());
        sp = SKGameDefine.sScaleNum_S(data["sp"].toInt());

        trigger_info = KMulLanguage.sGetSkillOccasion(id);
        // A data value of "-1" leaves the array null, and sCombineInfo then returns the text
        // unchanged.
        skill_data_s = sGetDataArr_S(data["skill_data"].toString());
        skill_info = KMulLanguage.sGetSkillDesc(id);

        buff_data_s = sGetDataArr_S(data["buff_data"].toString());
        buff_info = KMulLanguage.sGetSkillDuration(id);

        if (expert_level >= 0)
        {
            expert_data_s = sGetLevelData_S(data["expert_data"].toString(), expert_level, EXPERT_LEVEL_MAX, 1);
            expert_info = KMulLanguage.sGetSkillExpert(id);
        }

        // Level bonuses exist only from level 1; below that level_data_s stays null and
        // GetLevelInfo returns null.
        if(level >= 1)
        {
            level_data_s = sGetLevelData_S(data["level_data"].toString(), level, LEVEL_MAX, 0);
            level_info = KMulLanguage.sGetSkillLevelEffect(id);
        }
    }

    /// <summary>
    /// Runs after Init, once subclasses have added their bonuses. Overrides call this first, and
    /// before converting their own fields they copy them back into the data arrays so the text
    /// shows the final values.
    /// </summary>
    public virtual void InitLater()
    {
        attPlus = SKGameDefine.sRevertNum(attPlus);
        rate = SKGameDefine.sRevertNum(rate);
        sp = SKGameDefine.sRevertNum(sp);
        _rate = rate;
    }

    /// <summary>
    /// Converts buff_time from its data form with sScaleDataToTime; -1 is left as is, so it still
    /// means no buff.
    /// </summary>
    public virtual void InitTime()
    {
        if (buff_time != -1)
        {
            buff_time = SKGameDefine.sScaleDataToTime(buff_time);
        }       
    }

    /// <summary>
    /// False when the hero's SP is below the cost, or when the current rate is zero or less.
    /// </summary>
    public virtual bool CanPlay(int heroSp)
    {
        if(heroSp < sp || rate <= 0)
        {
            return false;
        }
        return true;
    }

    public virtual int GetBuffID()
    {
        return buff_id;
    }

    public virtual SKBuff CreateBuff()
    {
        if (buff_id == -1)
        {
            return null;
        }
        SKBuff buff = new SKBuff(buff_id, buff_time);
        return buff;
    }

    /// <summary>
    /// Restores rate to the _rate snapshot taken in InitLater.
    /// </summary>
    public virtual void Reset()
    {
        rate = _rate;
    }

    /// <summary>
    /// Empty in the base class; a virtual per-frame hook for subclasses.
    /// </summary>
    public virtual void UpdateFrame()
    {

    }
    
    public string GetName()
    {
        return name;
    }

    public string GetTriggerInfo()
    {
        return trigger_info;
    }

    /// <summary>
    /// Returns '-' for zero or negative values; otherwise returns the number followed by the
    /// localized attack suffix.
    /// </summary>
    public string GetAttPlus()
    {
        if(attPlus <= 0)
        {
            return "-";
        }
        return attPlus + KMulLanguage.sGetText("S_SKILL_ATT");
    }

    /// <summary>
    /// Shows _rate, the value after InitLater, not the live rate, so later changes to rate do not
    /// appear here.
    /// </summary>
    public string GetRate()
    {
        return _rate + "%";
    }

    public string GetSP()
    {
        if(sp <= 0)
        {
            return "-";
        }
        return sp.ToString();
    }

    public string GetSkillInfo()
    {
        return sCombineInfo(skill_info, skill_data_s);
    }

    /// <summary>
    /// Null when the localized duration text is exactly '-', which drops the duration section from
    /// GetSkillDesc.
    /// </summary>
    public string GetBuffInfo()
    {
        if (buff_info.Equals("-"))
        {
            return null;
        }
        return sCombineInfo(buff_info, buff_data_s);
    }

    public string GetExpertInfo()
    {
        if (expert_level < 0)
        {
            return null;
        }
        return sCombineInfo(expert_info, expert_data_s);
    }

    public string GetLevelInfo()
    {
        if (level < 1)
        {
            return null;
        }
        return sCombineInfo(level_info, level_data_s);
    }

    /// <summary>
    /// Splits str with SKUtils.Explode on newlines and scales each number by (level + plus) / max
    /// in integer math, multiplying first so precision is kept; 90 at level 3, max 4, plus 0 gives
    /// 270 / 4 = 67.
    /// </summary>
    public static int[] sGetData(string str, int level, int max, int plus)
    {
        int[] data = SKUtils.Explode("\n", str);
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = data[i] * (level + plus) / max;
        }
        return data;
    }

    /// <summary>
    /// Same scaling as sGetData, applied to a comma list; '40,8' at level 2, max 4, plus 0 gives
    /// [20,4].
    /// </summary>
    public static int[] sGetLevelData_S(string str, int level, int max, int plus)
    {
        int[] data = sGetDataArr_S(str);
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = data[i] * (level + plus) / max;
        }
        return data;
    }

    /// <summary>
    /// '-1' means no values and gives null. Otherwise each comma-separated piece is parsed with
    /// int.Parse, which throws on text that is not an integer; '10,25' gives [10,25].
    /// </summary>
    public static int[] sGetDataArr_S(string str)
    {
        if (str.Equals("-1"))
        {
            return null;
        }
        string[] d = str.Split(',');
        int[] data = new int[d.Length];
        for (int i = 0; i < d.Length; i++)
        {
            data[i] = int.Parse(d[i]);
        }
        return data;
    }

    /// <summary>
    /// Splits info on '#' and puts each value, converted with sRevertNumToFloat, in place of one
    /// '#' in order. For example, 'Hits # times for #%' with two values gives 'Hits ', value one, '
    /// times for ', value two, '%'. info needs at least one '#' per value, or infos[i + 1] goes out
    /// of range, and a null data_s returns info as is.
    /// </summary>
    public static string sCombineInfo(string info, int[] data_s)
    {    
        if(data_s == null)
        {
            return info;
        }
        string[] infos = info.Split('#');       
        string newinfo = infos[0];
        for (int i = 0; i < data_s.Length; i++)
        {
            newinfo += SKGameDefine.sRevertNumToFloat(data_s[i]) + infos[i + 1];
        }
        return newinfo;
    }

    /// <summary>
    /// Writes the skill's id and texts to the Unity console.
    /// </summary>
    public void ToShow()
    {
        Debug.Log("GetName " + GetName());
        Debug.Log("id " + id);
        Debug.Log("GetTriggerInfo " + GetTriggerInfo());
        Debug.Log("GetSP " + GetSP());
        Debug.Log("GetRate " + GetRate());
        Debug.Log("GetSkillInfo " + GetSkillInfo());
        Debug.Log("GetBuffInfo " + GetBuffInfo());
        Debug.Log("GetExpertInfo " + GetExpertInfo());
        Debug.Log("GetLevelInfo " + GetLevelInfo());
    }

    /// <summary>
    /// Builds one section per value: a localized label, the value in yellow, then a blank line.
    /// Sections whose getter returns null are left out. GetAttPlus, GetRate and GetSP never return
    /// null, so those three always appear. The level section puts a red label on its own line and
    /// the text in orange, and expert text is not included.
    /// </summary>
    public virtual string GetSkillDesc()
    {
        StringBuilder sb = new StringBuilder(string.Empty);

        string att_plus = GetAttPlus();
        if(att_plus != null)
        {
            sb.Append(KMulLanguage.sGetText("S_SKILL_DAMAGE") + ":").Append(KGameDefine.YELLOW_WORD).Append(att_plus).Append("[-]\n\n");
        }

        string trigger_info = GetTriggerInfo();
        if(trigger_info != null)
        {
            sb.Append(KMulLanguage.sGetText("S_SKILL_TRIGGER") + ":").Append(KGameDefine.YELLOW_WORD).Append(trigger_info).Append("[-]\n\n");
        }

        string rate = GetRate();
        if (rate != null)
        {
            sb.Append(KMulLanguage.sGetText("S_SKILL_RATE") + ":").Append(KGameDefine.YELLOW_WORD).Append(rate).Append("[-]\n\n");
        }

        string sp = GetSP();
        if (sp != null)
        {
            sb.Append(KMulLanguage.sGetText("S_SKILL_SP_COST") + ":").Append(KGameDefine.YELLOW_WORD).Append(sp).Append("[-]\n\n");
        }

        string skill_info = GetSkillInfo();
        if (skill_info != null)
        {
            sb.Append(KMulLanguage.sGetText("S_SKILL_EFFECT") + ":").Append(KGameDefine.YELLOW_WORD).Append(skill_info).Append("[-]\n\n");
        }

        string buff_info = GetBuffInfo();
        if (buff_info != null)
        {
            sb.Append(KMulLanguage.sGetText("S_SKILL_DURA_TIME") + ":").Append(KGameDefine.YELLOW_WORD).Append(buff_info).Append("[-]\n\n");
        }

        string level_info = GetLevelInfo();
        if(level_info != null)
        {
            sb.Append(KGameDefine.RED_WORD).Append(KMulLanguage.sGetText("S_SKILL_LEVEL_PLUS") + ":[-]\n").Append(KGameDefine.ORANGE_WORD).Append(level_info).Append("[-]\n\n");
        }

        return sb.ToString();
    }
}
