/*
 * Shows a recommendation button that sends the player from a battle to a screen where they can
 * grow stronger. Init picks one TYPE and uses its number as the index into the parallel iconName
 * and explain arrays, then hooks the button's click to BtnEvent. BtnEvent does one of two things:
 * it re-enters the mission with a chosen window open, or it loads the main scene on a chosen sub
 * panel. GetRandom picks distinct types that suit a player level. Show and Reset toggle the
 * object, and Reset also rewinds its tween.
 */
using System.Collections.Generic;
using UnityEngine;

public class SKRecommend : MonoBehaviour
{
    /// <summary>
    /// Stays NONE until Init runs; both CanShow and the first-call guard in Init read it.
    /// </summary>
    public TYPE type;
    public UIButton btn;
    public UISprite btnSprite;
    public UILabel labelExplain;

    /// <summary>
    /// Indexed by the int value of TYPE, so entry order must match the enum; index 0 (NONE) is
    /// empty. Force_Empty and Force share one icon, as do Skill_Empty and Skill.
    /// </summary>
    private string[] iconName = {string.Empty,"rec_force","rec_skill","rec_force","rec_skill","rec_ay","rec_market","rec_forge","rec_package","rec_force"};

    /// <summary>
    /// Hint text per TYPE, in the same order as iconName; the bracketed hex codes and [-] are label
    /// color tags, and KGameDefine.COLOR_MODULE_NAME opens the color for each module name.
    /// </summary>
    private string[] explain = {string.Empty, 
                                "上阵的" + KGameDefine.COLOR_MODULE_NAME + "武将[-]\n[ff0000]还未满员[-]",
                                "武将的" + KGameDefine.COLOR_MODULE_NAME + "技能[-]\n[ff0000]还未配齐[-]",
                                "为" + KGameDefine.COLOR_MODULE_NAME + "武将[-]\n换上强力装备\n提升战斗力",
                                "为" + KGameDefine.COLOR_MODULE_NAME + "武将[-]\n配置不同的\n[ffff00]技能组合",
                                "收集和强化" + KGameDefine.COLOR_MODULE_NAME + "奥义[-]\n提升战斗力",
                                "去" + KGameDefine.COLOR_MODULE_NAME + "黑市[-]\n购买极品[ffff00]装备",
                                "为" + KGameDefine.COLOR_MODULE_NAME + "装备[-]进行\n[ffff00]强化、洗练,镶嵌宝石[-]\n提升战斗力",
                                "升级" + KGameDefine.COLOR_MODULE_NAME + "宠物[-]\n提升战斗力",
                                "为你的" + KGameDefine.COLOR_MODULE_NAME + "武将[-]\n配置[ffff00]缘分[-]\n提升战斗力"};

    /// <summary>
    /// Values 0 to 9 double as indexes into iconName and explain, and GetRandom draws numbers
    /// between Equip and Force, so the order of these members matters.
    /// </summary>
    public enum TYPE
    {
        NONE,
        Force_Empty,
        Skill_Empty,
        Equip,
        Skill,
        AY,
        Market,
        Forge,
        Pet,
        Force
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public bool CanShow()
    {
        return type != TYPE.NONE;
    }

    /// <summary>
    /// Once type holds anything but NONE, later calls return at once. Reset does not clear type, so
    /// a hidden and reshown object keeps its first recommendation.
    /// </summary>
    public void Init(TYPE type)
    {
        if(this.type != TYPE.NONE)
        {
            return;
        }
        this.type = type;
        int i = (int)type;
        btnSprite.spriteName = iconName[i];
        labelExplain.text = explain[i];
        // Assigning onClick replaces any earlier handler on the button rather than adding another.
        UIEventListener.Get(btn.gameObject).onClick = BtnEvent;
    }

    /// <summary>
    /// Resets the time scale first, then routes by type. During a mission battle (battle_type is
    /// MISSION) it stores the matching window status and enters the mission again at the current
    /// stage difficulty. Otherwise it tells the main scene which sub panel to open and loads it
    /// behind a loading screen. Market and AY always take the main-scene path, and NONE only resets
    /// the time scale.
    /// </summary>
    public void BtnEvent(GameObject go)
    {
        SKTimeScale.ResetDefault();
        switch (type)
        {
            case TYPE.Force_Empty:
            case TYPE.Force:
                if(SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_INVENTORY;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.INVENTORY);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());                    
                }   
                break;
            case TYPE.Skill_Empty:
            case TYPE.Skill:
                if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_SKILL;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }
                else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.SKILL);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                }
                break;
            case TYPE.Equip:
                if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_INVENTORY;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }
                else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.INVENTORY);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());                    
                }
                break;
            case TYPE.Forge:
                if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_FORGE;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }
                else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.FORGE);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                }
                break;
            case TYPE.Market:
                KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.BLACK_MARKET);
                KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                break;
            case TYPE.Pet:
                if (SKBattleDataManager.battle_type == NetActionBattle.MISSION)
                {
                    MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_PET;
                    MissionScript.EnterMission(MissionScript.stage_difficulty);
                }
                else
                {
                    KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.PET);
                    KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                }
                break;
            case TYPE.AY:
                KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.AoYi);
                KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
                break;
        }
    }

    /// <summary>
    /// Turns the tween back on and rewinds it before hiding the object, so the next Show plays the
    /// tween from its start. A UITweener must be on the same object, because the GetComponent
    /// result is used directly.
    /// </summary>
    public void Reset()
    {
        UITweener ut = gameObject.GetComponent<UITweener>();
        ut.enabled = true;
        ut.Reset();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns count distinct types for the player's level. The pool starts at Equip and Skill, and
    /// each feature level that is reached raises the upper bound. Mathf.Max keeps the highest bound
    /// whatever order the checks run in, so reaching only the pet limit gives a pool from Equip (3)
    /// to Pet (8).
    /// </summary>
    public static TYPE[] GetRandom(int level,int count)
    {
        level += 1;
        int min = (int)TYPE.Equip;
        int max = (int)TYPE.Skill;
        // Each threshold is read from the game's static values and compared with level + 1.
        if (level >= KGameData.sJsObjData_GameStaticValues["BLACKMARKET_LEVEL"].toInt())
        {
            max = Mathf.Max(max, (int)TYPE.Market);
        } if(level >= KGameData.sJsObjData_GameStaticValues["TREASURE_ROB_LEVEL"].toInt())
        {
            max = Mathf.Max(max, (int)TYPE.AY);
        } if(level >= KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LEVEL"].toInt())
        {
            max = Mathf.Max(max, (int)TYPE.Forge);
        } if(level >= KGameData.sJsObjData_GameStaticValues["PET_LEVEL_LIMIT"].toInt())
        {
            max = Mathf.Max(max, (int)TYPE.Pet);
        } if(level >= KGameData.sJsObjData_GameStaticValues["MERCENARY_LV_LIMIT"].toInt())
        {
            max = Mathf.Max(max, (int)TYPE.Force);
        }

        List<TYPE> tList = new List<TYPE>();
        // Draws until count distinct values are collected and discards repeats, so count must not
        // exceed the number of values RandRange can return for min and max.
        while(tList.Count < count)
        {            
            TYPE a = (TYPE)SKBattleDataManager.RandRange(min, max);
            if (!tList.Contains(a))
            {
                tList.Add(a);
            }
        }
        return tList.ToArray();
    }
}
