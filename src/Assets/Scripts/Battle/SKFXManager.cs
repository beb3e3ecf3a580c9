/*
 * Pools battle visual effects in three categories (effect, skill, buff), each keyed by an id that
 * indexes the static name and count tables. Setup runs in order. The constructor seeds every
 * effect id at its full count, then AddResDict and the hero and array helpers raise the skill and
 * buff counts. LoadAllFXRes loads one prefab per registered id from Resources, and
 * InstantiateFXObj fills each pool with that many copies. During battle GetFX hands out an idle
 * pooled instance, UpdateFrame ticks the active ones, Reset stops them and Release tears
 * everything down. A caller-supplied array of word effects is ticked and stopped alongside the
 * pools.
 */
using System.Collections.Generic;
using UnityEngine;

public class SKFXManager {

  // Effect
  public const int FX_TYPE_EFFECT = 0;
  public const int FX_TYPE_SKILL = 1;  
  public const int FX_TYPE_BUFF = 2;  
  /// <summary>
  /// Category count; it sizes the per-category dictionary arrays and bounds every loop over
  /// categories.
  /// </summary>
  public const int FX_TYPE_NUM = 3;  
  /// <summary>
  /// Effect prefab names indexed by effect id; LoadAllFXRes uses each entry as a file name under
  /// FX/Battle/FX_Effect.
  /// </summary>
  public static string[] mFXEffectName = new string[] {
    "FX_HurtMid", //伤害
    "FX_Blood", //治疗
    "FX_Shock", //震动
    "FX_Attack_Skill", //技能攻击
    "FX_Light", //光照挡怒气
    "FX_Arrow", //箭矢闪避
    "FX_Cloud", //云朵
    "FX_Burn", //燃烧
    "FX_Boom_QQZ", //爆炸
    "FX_Boom_BZ", //爆炸
    "FX_Boom_Jiu", //爆炸
    "FX_Boom_Ice", //爆炸
    "FX_LabelCrit", 
    "FX_LabelBlock",
    "FX_LabelEvade",
  };
  /// <summary>
  /// Pool size per effect id, parallel to mFXEffectName; the constructor registers every id at this
  /// full count, so FX_HurtMid (id 0) gets 4 preloaded copies.
  /// </summary>
  public static int[] mFXEffectNum    = new int[]    {4, 2, 1, 2, 2, 4, 2, 2, 1, 1, 1, 1, 1, 1, 1};

  // Skill
  public const int FX_AY_FIRE_WORD  = 0;
  public const int FX_AY_EARTH_WORD = 1;
  public const int FX_AY_METAL_WORD = 2;
  public const int FX_AY_WATER_WORD = 3;
  public const int FX_AY_WOOD_WORD  = 4;

  /// <summary>
  /// Skill prefab names indexed by skill FX id, loaded from FX/Battle/FX_Skill.
  /// </summary>
  public static string[] mFXSkillName = new string[] {
    "FX_HuoQiuShu", 
    "FX_PiLiZhang",
    "FX_ShanDianShu",
    "FX_FengRenShu",
    "FX_WuShengFuTi",
    "FX_QianKunYiJi",
    "FX_LieFengShu",
    "FX_XueYinShu",
    "FX_XuMoShu",
    "", //10 FX_FHS
    "", //11 FX_HLZ
    "", //12 FX_QHQ
    "FX_PaoXiao", //13 狂躁
    "FX_JingJiJia", //14 静戟架
    "FX_FanJi", //15 反击
    "", //16 影噬术
    "FX_CanYingShu", //17 残影术
    "", //18 袪魔术
    "FX_HuiChunShu", //19 回春术
    "FX_ChiYanDun", //20 赤焰盾
    "", //21 谁人可敌
    "FX_JingXinShu", //22 静心术
    "FX_QiXingJianZhen", //23 七星剑阵
    "FX_EvdevanShaShu", //24 流砂术
    "", //25 天地一剑
    "", //26 庭中剑师
    "", //27 倏忽
    "FX_ShuangDongShu", //28 霜冻术
    "", //29 天殒
    "FX_NiePan", //30 涅盘
    "", //31 噬魔术
    "", //32 破晓
    "FX_QiQingZhou", //33 七情咒
    "FX_Jiu", //34 酒
    "FX_GuDuShu", //35 蛊毒术
    "FX_XuRuo", //36 虚弱
    "FX_FengZhouShu", //37 封咒术
    "", //38 无毒术
    "FX_BaoZhu", //39 爆竹
    "", //40 石血术
    "FX_Block", //41 格挡
    "FX_AY_Metal",
    "FX_AY_Wood",
    "FX_AY_Water",
    "FX_AY_Fire",
    "FX_AY_Earth",
  };
  /// <summary>
  /// Maximum pool size per skill id, parallel to mFXSkillName; AddResDict rejects ids whose value
  /// is 0, so they are never registered or loaded.
  /// </summary>
  public static int[] mFXSkillNum = new int[] {2,2,2,2,2,2,2,2,2,0,0,0,2,2,2,0,2,0,2,2,0,2,2,2,0,0,0,2,0,2,0,0,2,2,2,2,2,0,2,0,2,1,1,1,1,1};

  // ======================================================================= //
  // Skill - Buff
  // ======================================================================= //
  public static string[] mFXBuffName = new string[] {
    "FX_DianRan", 
    "FX_MaBi",
    "FX_YunXuan",
    "",
    "FX_BaGuaDun",
    "FX_FuShu",
    "FX_GangLeiHuTi",
    "FX_JinZhongZhao",
    "FX_QiXingJianZhen_Buff",
    "FX_EvdevanShaShu_Buff",
    "FX_LieYangShu",
    "FX_GuWu",
    "FX_BingDong",
    "FX_XueZhiKuangBao",
    "FX_ZhuZhouZhiShang", 
    "FX_LeiYun",
    "FX_QiQingZhou_Buff",
    "FX_Jiu_Buff",
    "FX_GuDuShu_Buff",
    "FX_XuRuo_Buff",
    "FX_FengZhouShu_Buff",
    "FX_WuDuShu",
    "FX_XianZhangShu",
    "FX_ShiMoShu",
    "FX_ShiXueShu"
  };
  /// <summary>
  /// Maximum pool size per buff id, parallel to mFXBuffName; id 3 has 0 and is never registered.
  /// </summary>
  public static int[] mFXBuffNum = new int[] {2,2,2,0,2,2,2,2,2,2,2,2,2,2,2,1,2,2,2,2,2,2,2,2,2};
  // ======================================================================= //


  public Dictionary<int, int> [] allResDict = null;
  public Dictionary<int, Object> [] allFXRes = null;
  public Dictionary<int, List<SKFXBase>> [] allFXObj = null;

  /// <summary>
  /// Builds one dictionary per category for each table: allResDict maps id to wanted instance
  /// count, allFXRes maps id to loaded prefab, and allFXObj maps id to its pool of instances.
  /// </summary>
  public SKFXManager() {
    allResDict = new Dictionary<int, int> [FX_TYPE_NUM]; //id-num
    allFXRes = new Dictionary<int, Object> [FX_TYPE_NUM];
    allFXObj = new Dictionary<int, List<SKFXBase>> [FX_TYPE_NUM];

    for(int i=0; i<FX_TYPE_NUM; i++) {
      allResDict[i] = new Dictionary<int, int> ();
      allFXRes[i] = new Dictionary<int, Object> ();
      allFXObj[i] = new Dictionary<int, List<SKFXBase>> ();
    }
    
    // Effects are registered up front at full count, whichever heroes take part.
    AddResDictEffect();
  }

  /// <summary>
  /// Array indexed by the FX_AY constants and held by reference; Release drops the reference
  /// without calling Release on its elements.
  /// </summary>
  SKFXBase[] _ayFXWordArr = null;
  public void InitAYFXWord(SKFXBase[] arr) {
    _ayFXWordArr = arr;
  }
  public void PlayAYFXWord(int trea_id, SKFXTriggerDelegate trigger) {
    // Ids not matched below keep 0, so they play the FX_AY_FIRE_WORD slot, the same as id 6.
    int ay = 0;
    if(trea_id==6) {
      ay = FX_AY_FIRE_WORD;

    } else if (trea_id==7) {
      ay = FX_AY_EARTH_WORD;

    } else if (trea_id==3) {
      ay = FX_AY_METAL_WORD;

    } else if (trea_id==5) {
      ay = FX_AY_WATER_WORD;

    } else if (trea_id==4) {
      ay = FX_AY_WOOD_WORD;
    }

    // Play runs with its default camp and no delegate, then the trigger is attached; the array
    // needs at least five elements because ay can reach 4.
    if(_ayFXWordArr!=null) {
      _ayFXWordArr[ay].Play();
      _ayFXWordArr[ay].RegisterTrigger(trigger);
    }
    
  }

  public void AddResDictEffect() {
    for(int i=0; i<mFXEffectName.Length; i++) {
      if(mFXEffectNum[i]>0) {
        allResDict[FX_TYPE_EFFECT].Add(i, mFXEffectNum[i]);
      }
    }    
  }
  /// <summary>
  /// Raises the wanted count for one id by one per call, capped at the table value: skill id 0 (cap
  /// 2) goes to 1, then 2, and later calls return. Negative ids, unknown types and zero-cap ids are
  /// ignored. Effect ids already sit at their cap from the constructor, so calls for them change
  /// nothing.
  /// </summary>
  public void AddResDict(int type, int id) {
    if(id<=-1) return;
    int num = 0;
    if(type==FX_TYPE_EFFECT) {
      num = mFXEffectNum[id];
    } else if(type==FX_TYPE_SKILL) {
      num = mFXSkillNum[id];
    } else if(type==FX_TYPE_BUFF) {
      num = mFXBuffNum[id];
    }
    if(num<=0) return;
    //
    if(allResDict[type].ContainsKey(id)) {
      int ao_num = allResDict[type][id];
      if(ao_num>=num) {
        return;
      } else {
        allResDict[type][id]= ao_num+1;
      }
    } else {
      allResDict[type].Add(id, 1);
    }
  }

  /// <summary>
  /// Each skill entry adds one instance, so two heroes sharing a skill raise that pool toward its
  /// cap; pet skills count only when a pet is present.
  /// </summary>
  public void AddResDictFromHero(SKHero hero) {
    if(hero.baseSkillArr!=null) {
      AddResDictFromArray(hero.baseSkillArr);
    }
    if(hero.pet!=null) {
      AddResDictFromArray(hero.pet.skillActive);
      AddResDictFromArray(hero.pet.skillPassive);
    }
  }

  public void AddResDictFromArray(ISkillFXGetID[] skillArr) {
    if(skillArr==null) return;
    
    for(int i=0; i<skillArr.Length; i++) {
      // The literals 1 and 2 are FX_TYPE_SKILL and FX_TYPE_BUFF; a skill FX id of -1 is dropped by
      // AddResDict's own check.
      AddResDict(1, skillArr[i].GetFXID());
      if(skillArr[i].GetFXBuffID()!=-1) {
        AddResDict(2, skillArr[i].GetFXBuffID());
      }
    }    
  }
  

  /// <summary>
  /// Dictionary.Add throws on a repeated key, so each category and id can be loaded only once until
  /// Release clears the table.
  /// </summary>
  public void AddFXRes(int type, int key, Object obj) {
    allFXRes[type].Add(key, obj);
  }

  /// <summary>
  /// Runs after registration and before InstantiateFXObj; for example, skill id 0 loads
  /// FX/Battle/FX_Skill/FX_HuoQiuShu.
  /// </summary>
  public void LoadAllFXRes() {
    string[] FXTypeStr = new string[] { "FX_Effect", "FX_Skill", "FX_Buff"};
    string type_str;
    string fx_str;
    for(int i=0; i<FX_TYPE_NUM; i++) {
      if(allResDict[i].Count==0) continue;

      foreach(int fx_id in allResDict[i].Keys) {
        type_str = FXTypeStr[i];
        fx_str = sGetName(i, fx_id);
        AddFXRes(i, fx_id, Resources.Load("FX/Battle/"+type_str+"/"+fx_str , typeof(GameObject)));
      }
    }
  }

  /// <summary>
  /// Creates pair.Value copies of each loaded prefab and keeps their SKFXBase components as the
  /// pool; it needs LoadAllFXRes first because a missing prefab key throws, and a second call
  /// throws on the duplicate pool key.
  /// </summary>
  public void InstantiateFXObj() {
    for(int i=0; i<FX_TYPE_NUM; i++) {
      if(allResDict[i].Count==0) continue;

      foreach(KeyValuePair<int,int> pair in allResDict[i]) {
        
        List<SKFXBase> list = new List<SKFXBase>();

        for(int j=0; j<pair.Value; j++) {
          GameObject go = (GameObject)GameObject.Instantiate(allFXRes[i][pair.Key]);
          list.Add(go.GetComponent<SKFXBase>());
        }

        allFXObj[i].Add(pair.Key, list);
      }
    }
  }

  /// <summary>
  /// Returns null when the id was never pooled. Otherwise it restarts and returns the first idle
  /// instance; if every instance is busy, one more copy is instantiated, appended so the pool stays
  /// larger, and returned without a Restart call.
  /// </summary>
  public SKFXBase GetFX(int type, int id) {
    if(allFXObj[type].Count==0 || !allFXObj[type].ContainsKey(id)) {
      return null;
    }

    List<SKFXBase> lst = allFXObj[type][id];
    for(int i=0; i<lst.Count; i++) {
      if(!lst[i].IsActive()) {
        lst[i].Restart();
        return lst[i];
      }   
    }

    UnityEngine.Debug.Log("ERROR =====> FX_Not_Enough:type="+type+",id="+id);
    GameObject go = (GameObject)GameObject.Instantiate(allFXRes[type][id]);
    SKFXBase ret = go.GetComponent<SKFXBase>();
    lst.Add(ret);
    return ret;
  }

  public SKFXBase GetFXEffect(int id) {
    return GetFX(FX_TYPE_EFFECT, id);
  }
  public SKFXBase GetFXSkill(int id) {
    return GetFX(FX_TYPE_SKILL, id);    
  }
  public SKFXBase GetFXBuff(int id) {
    return GetFX(FX_TYPE_BUFF, id);        
  }

  /// <summary>
  /// Per-frame tick: only instances whose IsActive returns true are updated, so idle pooled ones
  /// cost just the check.
  /// </summary>
  public void UpdateFrame() {
    for(int i=0; i<FX_TYPE_NUM; i++) {
      if(allFXObj[i].Count==0) continue;
      
      foreach(List<SKFXBase> fx_lst in allFXObj[i].Values) {  
        for(int j=0; j<fx_lst.Count; j++) {
          SKFXBase fx = fx_lst[j];
          if(fx.IsActive()) {
            fx.UpdateFrame();
          }
        }
      }
    }

    if(_ayFXWordArr!=null) {
      for(int i=0; i<_ayFXWordArr.Length; i++) {
        if(_ayFXWordArr[i].IsActive()) {
          _ayFXWordArr[i].UpdateFrame();
        }
      }
    }
    
  }

  /// <summary>
  /// Stops active effects but keeps pools, prefabs and counts, so a following battle can reuse
  /// them.
  /// </summary>
  public void Reset() {
    for(int i=0; i<FX_TYPE_NUM; i++) {
      if(allFXObj[i].Count==0) continue;
      
      foreach(List<SKFXBase> fx_lst in allFXObj[i].Values) {  
        for(int j=0; j<fx_lst.Count; j++) {
          SKFXBase fx = fx_lst[j];
          if(fx.IsActive()) {
            fx.Stop();
          }
        }
      }
    }
    if(_ayFXWordArr!=null) {
      for(int i=0; i<_ayFXWordArr.Length; i++) {
        if(_ayFXWordArr[i].IsActive()) {
          _ayFXWordArr[i].Stop();
        }
      }
    }
  }

  /// <summary>
  /// Releases every pooled instance and nulls all three tables, after which instance methods that
  /// read them throw; sReleaseAll discards this object so sGetInst builds a new one.
  /// </summary>
  public void Release() {
    for(int i=0; i<FX_TYPE_NUM; i++) {
      foreach(List<SKFXBase> fx_lst in allFXObj[i].Values) {  
        for(int j=0; j<fx_lst.Count; j++) {
          fx_lst[j].Release();
          fx_lst[j] = null;
        }
        fx_lst.Clear();
      }
      allFXObj[i].Clear();
      allFXRes[i].Clear();
      allResDict[i].Clear();
    }

    allFXObj = null;
    allFXRes = null;
    allResDict = null;

    _ayFXWordArr = null;
  }

  // Static ____________________ //
  static SKFXManager _inst = null;

  /// <summary>
  /// Replaces any current instance with a new one without calling Release on the old one.
  /// </summary>
  public static void sInstance() {
    _inst = new SKFXManager();
  }

  public static SKFXManager sGetInst() {
    if(_inst==null) {
      _inst = new SKFXManager();
    }
    return _inst;
  }

  public static void sReleaseAll() {
    if(_inst!=null) {
      _inst.Release();
    }
    _inst = null;
  }

  /// <summary>
  /// Reads _inst directly, so sInstance or sGetInst must have run first.
  /// </summary>
  public static void sUpdateFXAll() {
    _inst.UpdateFrame();
  }

  public static void sResetFXAll() {
    sGetInst().Reset();
  }

  /// <summary>
  /// Maps a category and id to the prefab file name, returning null for a category outside 0 to 2.
  /// </summary>
  public static string sGetName(int type, int id) {
    string fx = null;
    if(type==FX_TYPE_EFFECT) {
      fx = mFXEffectName[id];

    } else if (type==FX_TYPE_SKILL) {
      fx = mFXSkillName[id];

    } else if (type==FX_TYPE_BUFF) {
      fx = mFXBuffName[id];
    }

    return fx;
  }

                          

}
