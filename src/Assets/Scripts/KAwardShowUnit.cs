/*
 * Turns reward data into short-lived floating UI units. A reward string, or a list of
 * ChestContainData entries, becomes one instantiated KAwardShowUnit prefab per entry, each
 * parented under the connect panel's temporary node when one exists. sInitAwardShowInit picks the
 * icon, the sprite and the background from each entry's chest_type, and the list method then
 * writes the amount and starts an iTween rise. Update reveals mShowComps once the unit starts
 * moving, and iTween's completion callback calls _Destory, so every unit removes itself. Callers
 * get the component list back, but its objects are destroyed when their tweens end.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 抽象化的獎勵展示  主要應用在獎勵的展示
/// e.g 獎勵的文字：ss,1;it,13,89;pe,1;ch,1 
///     ss:saty
///     it:item
///     pe:pet
///     ch:chest
/// </summary>
public class KAwardShowUnit : MonoBehaviour {
	/// <summary>
	/// Shows the amount; the list method sets it to "+" followed by mNum after the icon has been
	/// set up.
	/// </summary>
	public UILabel mLabel_Text;
	/// <summary>
	/// Plain sprite for currency-like rewards. sInitAwardShowInit either sets its sprite name and
	/// native size, hides its GameObject, or sets its alpha to 0 while leaving it active.
	/// </summary>
	public UISprite mSprite;
    /// <summary>
    /// Texture icon for concrete rewards such as equipment, items, heroes and pets. It is hidden
    /// for currency and most random types, and is otherwise set up through Init with an inventory
    /// type and id.
    /// </summary>
    public KIconTextureSprite mIconTextureSPR;
    /// <summary>
    /// Optional background: every branch checks it for null before use, and it starts as sprite
    /// "29" unless a case replaces it.
    /// </summary>
    public UISprite mBGSpr;
    /// <summary>
    /// Group hidden on creation and switched on by Update once the tween moves the unit.
    /// </summary>
    public GameObject mShowComps;
    public UILabel mLabel_Name;
    /// <summary>
    /// Local y recorded right after the unit is placed at its start point; Update compares against
    /// it to detect that the tween has begun.
    /// </summary>
    [HideInInspector]
    public float yPos;

    void Awake()
    {

    }
    /// <summary>
    /// 依照指定的 '獎勵文字 (參考措辭範例)' 生成 '顯示的UI'  並顯示
    /// </summary>
    /// <param name="awardStr"> e.g. ss,1;it,13,89;pe,1;ch,1</param>
    /// <returns></returns>
    public static List<KAwardShowUnit> sShowAwardUnit(string awardStr)
    {
        // Parses the reward string through ChestContainScript.GetChestContent and hands the
        // resulting list to the list overload, so both entry points build units the same way.
        return sShowAwardUnit(ChestContainScript.GetChestContent(1, 0, awardStr));
	}

    /// <summary>
    /// 依照指定的 '一個獎勵物'  並顯示
    /// </summary>
    /// <param name="oneData">一個獎勵</param>
    /// <returns></returns>
	public static List<KAwardShowUnit> sShowAwardUnitOne(ChestContainScript.ChestContainData oneData)
	{
        List<ChestContainScript.ChestContainData> tempList = new List<ChestContainScript.ChestContainData>();
        // A null entry returns null rather than an empty list, so callers of this overload must
        // check for null.
        if (oneData == null)
        {
            return null;
        }

        tempList.Add(oneData);
        return sShowAwardUnit(tempList);
    }

    /// <summary>
    /// 依照指定的 '獎勵' 清單 生成 '顯示的UI'  並顯示
    /// </summary>
    /// <param name="list_data"></param>
    /// <returns></returns>
    public static List<KAwardShowUnit> sShowAwardUnit(List<ChestContainScript.ChestContainData> list_data)
    {
        // Holds one component per entry, in input order. A null list throws on Count below, and an
        // empty list returns an empty result without creating anything.
        List<KAwardShowUnit> rUnitList = new List<KAwardShowUnit>();

        for (int i = 0; i < list_data.Count; i++)
        {
            //添加顯示訊息
            GameObject unitGO = (GameObject)GameObject.Instantiate(Resources.Load("KAwardShowUnit"));
            // The prefab is loaded from Resources by the name "KAwardShowUnit" and instantiated
            // fresh on each pass. The component taken from it is used without a null check.
            KAwardShowUnit mKAwardShowUnit = unitGO.GetComponent<KAwardShowUnit>();

            Transform tNode = null;
            // Without a connect panel tNode stays null, and assigning a null parent leaves the
            // unit at the scene root instead of under the temporary panel node.
            if (KCoreManager.inst.mConnectPanel != null)
            {
                tNode = KCoreManager.inst.mConnectPanel.mTempPanelNode.transform;
            }


            // Icon and background are set up before the amount label is written and before the
            // object is reparented.
            sInitAwardShowInit(mKAwardShowUnit, list_data[i]);

            mKAwardShowUnit.mLabel_Text.text = "+" + list_data[i].mNum;
            //----------
            unitGO.transform.parent = tNode;
            // Scale is reset after reparenting so the unit shows at its prefab size under the new
            // parent, whatever that parent's scale is.
            unitGO.transform.localScale = Vector3.one;
            unitGO.transform.localPosition = new Vector3(0f, -180f, 0f);
            // Hidden at the start point; together with yPos this keeps delayed units invisible
            // until their own tween begins.
            mKAwardShowUnit.mShowComps.SetActive(false);
            mKAwardShowUnit.yPos = unitGO.transform.localPosition.y;

            Vector3 endPos = new Vector3(0f, 40f, 0f);
            // Staggers the units: entry i waits i*0.38 s and then rises for 0.6 s. With three
            // rewards, the second runs from 0.38 s to 0.98 s, and the third starts at 0.76 s and
            // is destroyed at 1.36 s, so the rises overlap.
            float delayTime = i * 0.38f;
            // Moves in local space from y -180 to y 40. On completion iTween calls _Destory by
            // name on the unit's own GameObject, passing the index array; this is what removes
            // each unit.
            iTween.MoveTo(unitGO, iTween.Hash("easetype", iTween.EaseType.easeOutExpo,
                                               "delay", delayTime,
                                                "position", endPos,
                                                "islocal", true,
                                                "time", 0.6f,
                                                "oncomplete", "_Destory",
                                                "oncompletetarget", unitGO,
                                                "oncompleteparams", new int[] { i }));
            
            rUnitList.Add(mKAwardShowUnit);
        }
        return rUnitList;
    }

	// Update is called once per frame
	void Update () {
        // Once the tween has moved the unit off its recorded start height, mShowComps is switched
        // on. It stays on every later frame because the unit never returns to yPos before it is
        // destroyed.
        if (yPos != transform.localPosition.y)
        {
            mShowComps.SetActive(true);
        }
	}

    /// <summary>
    /// Completion handler named in the iTween hash; destroying gameObject removes the unit together
    /// with its labels and sprites.
    /// </summary>
    void _Destory(int[] intData){
        Destroy(gameObject);
    }
    /// <summary>
    /// 依照 sShowAwardUnit 所傳入來的資料 轉成 KAwardShowUnit 相應的格式
    /// 可以 用此函數 來參考如何呈現
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="containData"></param>
    public static void sInitAwardShowInit(KAwardShowUnit unit, ChestContainScript.ChestContainData containData)
    {
        // The name is set before the type switch, so every chest_type, including ones with no
        // case, shows mName.
        UILabel mLabel_Name = unit.mLabel_Name;
        mLabel_Name.text = containData.mName;


        KIconTextureSprite mIconTextureSPR = unit.mIconTextureSPR;
        UISprite mSprite = unit.mSprite;
        UISprite mBGSpri = unit.mBGSpr;
        if (mBGSpri != null)
        {
            // Default background for every reward. Only some cases below replace it, so types such
            // as EQUIP or GEM keep this sprite.
            mBGSpri.spriteName = "29";//道具的圖片 usualy can see item 3 7 5 10 40(重要道具及hero背包)  usualy can't see item 4  11 39
        }

        // Fixed at 1, so every Init below uses the two-argument form.
        int selectType = 1;//icon type of icon button
        // A type with no case leaves the icon and sprite in their prefab state, while the name and
        // background are still set.
        switch (containData.chest_type)
        {

            //--
            // e.g. ss,1 == 獎勵:2 = (多少金錢、金幣、體力)
            case KGameDefine.ChestType.MONEY:
                    // Currency-like rewards hide the texture icon and show a named atlas sprite;
                    // MakePixelPerfect then resizes the sprite to that sprite's own dimensions.
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_money";
                    mSprite.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.GOLD:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_gold";
                    mSprite.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.STAMINA:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_exp";
                    mSprite.MakePixelPerfect();
                break;
            //--
            // e.g. ?? == 獎勵:3 = (道具) 必定會生成出來的
            
            case KGameDefine.ChestType.EQUIP:
            // Both equipment types share one branch: the plain sprite is hidden and the texture
            // icon loads the equipment by inven_id.
            case KGameDefine.ChestType.EQUIP_ASSIGN_WORD_NUM:
                    mSprite.gameObject.SetActive(false);

                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.EQUIP, containData.inven_id);
                    }
                    else
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.EQUIP, containData.inven_id, 60, true);
                    }
                break;
            case KGameDefine.ChestType.ITEM:
                    mSprite.gameObject.SetActive(false);

                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.ITEM, containData.inven_id);
                    }
                    else
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.ITEM, containData.inven_id, 60, true);
                    }

                    // Only item id 18 swaps in a "rare_4" background; other items keep the default
                    // set above.
                    if (mBGSpri != null && containData.inven_id == 18)
                    {
                        mBGSpri.spriteName = "rare_4";
                    }
                break;
            case KGameDefine.ChestType.GEM:
                    mSprite.gameObject.SetActive(false);

                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.GEM, containData.inven_id);
                    }
                    else
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.GEM, containData.inven_id, 60,true);
                    }
                break;
            case KGameDefine.ChestType.HERO:
                    mSprite.gameObject.SetActive(false);
                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.HERO, containData.inven_id);
                    }
                    else
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.HERO, containData.inven_id, 66, false);
                    }

                    if (mBGSpri != null)
                    {
                        // Hero backgrounds come from the hero table's rare value, shifted up one
                        // step: rare 1 gives "rare_2", 2 gives "rare_3", 3 gives "rare_4", and any
                        // other value gives "rare_0".
                        int h_id = containData.inven_id;
                        JSONObject hJsonObject = KGameData.sJSData_HeroData[h_id];
                        int rare = hJsonObject["rare"].toInt();
                        string hBgName = "rare_0";
                        switch (rare)
                        {
                            case 1:
                                hBgName = "rare_2";
                                break;
                            case 2:
                                hBgName = "rare_3";
                                break;
                            case 3:
                                hBgName = "rare_4";
                            break;
                        }
                        mBGSpri.spriteName = hBgName;
                    }
                break;
            case KGameDefine.ChestType.PET:
                    mSprite.gameObject.SetActive(false);
                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.PET, containData.inven_id);
                    }
                    else
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.PET, containData.inven_id, 60,true);
                    }

                    if (mBGSpri != null)
                    {
                        int petId = containData.inven_id;
                        // Pets use the same kind of lookup as heroes but map only rare 1 and 2, to
                        // "rare_2" and "rare_3"; every other value gives "rare_0".
                        int tRareType = KGameData.sJSData_PetData[petId]["rare"].toInt();
                        string petBgName = "rare_0";

                        switch (tRareType)
                        {
                            case 1:
                                petBgName = "rare_2";
                                break;
                            case 2:
                                petBgName = "rare_3";
                            break;
                        }


                        mBGSpri.spriteName = petBgName;
                    }
                break;
            case KGameDefine.ChestType.CHEST:
                    mSprite.gameObject.SetActive(false);

                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.CHEST, containData.inven_id);
                    }
                    else
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.CHEST, containData.inven_id, 66, true);
                    }

                    if (mBGSpri != null)
                    {
                        int chesk_id = containData.inven_id;
                        // Chest backgrounds depend on the chest id itself rather than on a data
                        // table; ids outside the ranges below keep "29".
                        string boxBgName = "29";

                        int base_id = 4;
                        int sub_id = 0;
                        // Ids 4 to 7 become an offset from 4; for example, id 6 gives sub_id 2 and
                        // the background "rare_3".
                        if (chesk_id >= 4 && chesk_id <= 7)
                        {
                            base_id = 4;
                            sub_id = chesk_id - base_id;


                            switch (sub_id)
                            {
                                case 0:
                                    boxBgName = "rare_0";
                                    break;
                                case 1:
                                    boxBgName = "rare_2";
                                    break;
                                case 2:
                                    boxBgName = "rare_3";
                                    break;
                                case 3:
                                    boxBgName = "rare_4";
                                    break;

                            }
                        }
                        else if (chesk_id >= 27 && chesk_id <= 29)
                        {
                            // Ids 27 to 29 use the same offset scheme from 27 with three steps, so
                            // id 29 gives sub_id 2 and "rare_3".
                            base_id = 27;
                            sub_id = chesk_id - base_id;
                            switch (sub_id)
                            {
                                case 0:
                                    boxBgName = "rare_0";
                                    break;
                                case 1:
                                    boxBgName = "rare_2";
                                    break;
                                case 2:
                                    boxBgName = "rare_3";
                                    break;
                            }
                        }
                        else if (chesk_id == 40)
                        {
                            // Id 40 on its own gets "rare_4".
                            boxBgName = "rare_4";
                        }

                        mBGSpri.spriteName = boxBgName;
                    }
                break;

            //--
            // e.g. ?? == 獎勵:4 = (道具-> 隨機) 不一定會生成出來的
            case KGameDefine.ChestType.MONEY_RANDOM:
                    // Random currency rewards reuse the sprite of their fixed counterparts, so
                    // fixed and random money look the same in this unit.
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_money";
                    mSprite.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.STAMINA_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_exp";
                    mSprite.MakePixelPerfect();
                break;

            case KGameDefine.ChestType.EQUIP_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    // The sprite's GameObject stays active, but alpha 0 makes it invisible and the
                    // texture icon is hidden too, so only the labels remain visible.
                    mSprite.alpha = 0f;
                break;
            case KGameDefine.ChestType.ITEM_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.alpha = 0f;
                break;
            case KGameDefine.ChestType.GEM_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_gem";
                    mSprite.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.HERO_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_hero";
                    mSprite.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.PET_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_pet";
                    mSprite.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.CHEST_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.alpha = 0f;
                break;
            //--
            // e.g. ?? == 獎勵:5 = (chest with random gift)
            case KGameDefine.ChestType.CUSTOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.alpha = 0f;
                break;
            //--
            // e.g. ?? == 獎勵:11 = (Exp項目 給 ap)
            case KGameDefine.ChestType.EXP:
                    // Both EXP types share the "item_icon_ap" sprite, so the unit does not tell
                    // them apart.
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_ap";
                    mSprite.MakePixelPerfect();
                break;
            //--
            // e.g. ?? == 獎勵:12 = (Exp_Random)
            case KGameDefine.ChestType.EXP_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_ap";
                    mSprite.MakePixelPerfect();
                break;
            //--
            // e.g. ?? == 獎勵:13 = (Fame_Money)
            case KGameDefine.ChestType.FAME:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_fame";
                    mSprite.MakePixelPerfect();
                break;
            //--
            // e.g. ?? == 獎勵:14 = (Fame_Money_Random)
            case KGameDefine.ChestType.FAME_RANDOM:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "item_icon_fame";
                    mSprite.MakePixelPerfect();
                break;
            //--
            // e.g. ?? == 獎勵:17 = (Treasure_Clip) 這是像碎片的東西
            case KGameDefine.ChestType.TREASURE_CLIP:
                    mSprite.gameObject.SetActive(false);


                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.CLIP, containData.inven_id);
                    }
                    else
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.CLIP, containData.inven_id, 60 ,true);
                    }

                    //rare_* // * = 1(綠色) 2(藍) 3(紫) 4(橘) 
                    if (mBGSpri != null)
                    {
                        // A clip's background comes from the treasure it points to. The clip row's
                        // t_id selects a treasure row, whose rare value is appended directly, so
                        // rare 3 gives "rare_3", without the one-step shift used for heroes.
                        int mId = KGameData.sJsData_Treasure_Clip[containData.inven_id]["t_id"].toInt();
                        int rareId = KGameData.sJsData_Treasure[mId]["rare"].toInt();
                        mBGSpri.spriteName = "rare_" + rareId;
                    }
                break;
            //--
            // e.g. ?? == 獎勵:18 = (Treasure)
            case KGameDefine.ChestType.TREASURE:
                    mSprite.gameObject.SetActive(false);

                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.TREASURE, containData.inven_id);
                    }
                    else
                    {
                        mIconTextureSPR.Init(KGameDefine.InventoryType.TREASURE, containData.inven_id, 60,true);
                    }

                    //rare_* // * = 1(綠色) 2(藍) 3(紫) 4(橘) 
                    if (mBGSpri != null)
                    {
                        // Treasures append their own rare value straight onto "rare_"; despite its
                        // name, mId holds that rare value.
                        int mId = KGameData.sJsData_Treasure[containData.inven_id]["rare"].toInt();
                        mBGSpri.spriteName = "rare_"+mId;
                    }
                break;
            case KGameDefine.ChestType.HERO_POINT:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "hero_soul_point";
                    mSprite.MakePixelPerfect();
                break;


            case KGameDefine.ChestType.PET_FOOD:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "food_2";
                    mSprite.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.EXPEDITION_COIN:
                    mIconTextureSPR.gameObject.SetActive(false);
                    mSprite.spriteName = "expedition_coin";
                    mSprite.MakePixelPerfect();
                break;

            case KGameDefine.ChestType.FRAGMENT:
                    mSprite.gameObject.SetActive(false);
                    // A fragment row supplies a type flag and the first entry of its exchange
                    // list. The flag selects inventory type 4 when it is 0 and 1 otherwise, and
                    // the icon first shows the exchange target.
                    int mType      =KGameData.sJSData_FragmentData[containData.inven_id]["type"].toInt();
                    int exchangeId =KGameData.sJSData_FragmentData[containData.inven_id]["exchange"][0].toInt();
                    KGameDefine.InventoryType type = (KGameDefine.InventoryType)(mType == 0 ? 4 : 1);

                    if (selectType == 1)
                    {
                        mIconTextureSPR.Init(type, exchangeId);
                    }
                    else
                    {
                        mIconTextureSPR.Init(type, exchangeId, 60, true);
                    }

                    Vector3 fragmentPos  =  new Vector3(-155f,32f,-100f);
                    string spriteStr ="fragment";
                    // Only when that cast yields HERO does the icon stay on the exchange target,
                    // scaled to 60 by 60. Every other fragment moves the badge to y 15, picks a
                    // badge sprite from its name, and reloads the icon as the fragment itself.
                    if (type == KGameDefine.InventoryType.HERO)
                    {
                        mIconTextureSPR.transform.localScale = new Vector3(60f,60f,1f);
                    }
                    else
                    {
                        fragmentPos = new Vector3(-155f, 15f, -100f);

                        string mName = KGameData.sJSData_FragmentData[containData.inven_id]["name"].toString();
                        string str ="str";
                        // Checks the three characters in this order and takes the first match; a
                        // name containing none of them keeps "str".
                        if (mName.Contains("力")==true)
                        {
                            str ="str";
                        }else if (mName.Contains("敏")==true)
                        {
                            str ="agi";
                        }else if (mName.Contains("耐")==true)
                        {
                            str ="sta";
                        }
                        spriteStr = str;

                        if (selectType == 1)
                        {
                            mIconTextureSPR.Init(KGameDefine.InventoryType.FRAGMENT, containData.inven_id);
                        }
                        else
                        {
                            mIconTextureSPR.Init(KGameDefine.InventoryType.FRAGMENT, containData.inven_id, 60, true);
                        }
                    }

                    // Adds the badge under the icon's parent at fragmentPos, using "fragment" for
                    // hero fragments or the suffix chosen from the name otherwise, with 50 as the
                    // last argument.
                    XSGameUtil.sAddFragmentIcon(mIconTextureSPR.transform.parent, fragmentPos, spriteStr, 50);
                break;
        }
    }
}
