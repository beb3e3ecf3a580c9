/*
 * Turns a chest reward string into display entries and builds a row of UI icons for them. The
 * reward string holds entries separated by '#'. Each entry is a ';'-separated list whose first
 * field is the reward type. GetChestContent splits the string and GetObtain parses each entry into
 * a ChestContainData, dropping any entry it returns null for. sCreateContains then clones a
 * template object per entry, fills its labels and picks an icon and rarity frame by reward type.
 * An instance keeps the clones it built so Clear can destroy them before SetContains builds the
 * next set, while sKCreateChestAwardObjs hands its clones to the caller and can make them
 * clickable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChestContainScript : MonoBehaviour
{
	/// <summary>
	/// Template cloned once per entry. Awake hides it and every clone is activated, so the template
	/// itself stays hidden. It needs children named Word, KIconTextureSprite and Img, plus
	/// WordInner in name mode, because the lookups below dereference them without null checks.
	/// </summary>
	public GameObject ImgWord;	
	/// <summary>
	/// Grid the clones are parented under. Reposition is called after each rebuild to lay them out.
	/// </summary>
	public UIGrid grid;
	/// <summary>
	/// Clones built by the last SetContains. This instance owns them and Clear destroys them.
	/// </summary>
	private List<GameObject> contain_list;

	/// <summary>
	/// The list must exist before Clear or SetContains run, since Clear iterates it.
	/// </summary>
	private void Awake()
	{		
		this.contain_list = new List<GameObject>();

		this.ImgWord.SetActive(false);
	}

	public void Clear()
	{
		// Hides the template again in case it was shown, then destroys every tracked clone.
		this.ImgWord.SetActive(false);

		for(int i=0; i<this.contain_list.Count; i++)
		{
			GameObject child = this.contain_list[i];
			// Destroy only takes effect at the end of the frame, so detaching first removes the
			// clone from the grid at once, and the Reposition in SetContains does not lay out
			// objects that are about to vanish.
			child.transform.parent = null;
			GameObject.Destroy(child);
		}
		this.contain_list.Clear();
	}
	
	/// <summary>
	/// Rebuilds the display. Old clones are destroyed, and new ones are made with showWordType 0
	/// and no click handlers, so each Word label gets the entry's desc text.
	/// </summary>
	public void SetContains(List<ChestContainData> list_data)		
	{
		this.Clear();
		// sCreateContains returns a fresh list, so the list emptied by Clear is replaced rather
		// than reused.
		this.contain_list = sCreateContains(list_data, this.ImgWord, this.grid.gameObject, 0);
		this.grid.Reposition();
    }

    /// <summary>
    /// Overload used by the instance path. It never enables click handlers.
    /// </summary>
    static List<GameObject> sCreateContains(List<ChestContainData> list_data, GameObject cloneOBJ, GameObject parent, int showWordType)
    {
        return sCreateContains(list_data, cloneOBJ, parent, showWordType, false);
    }

    /// <summary>
    /// Click handler attached only to clones whose name was rewritten to "type:id" in
    /// sCreateContains. For example, a name "2:15" gives type 2 cast to InventoryType and id 15. It
    /// builds an InventoryBase with level 0 and passes it to the connect panel's info view, and
    /// does nothing when the panel or its info view is missing.
    /// </summary>
    public static void BtnCallback_Click(GameObject go)
    {
        if (KCoreManager.inst.mConnectPanel != null && KCoreManager.inst.mConnectPanel.mGotInvenInfo != null)
        {
            // A name without ':' or with non-numeric parts makes int.Parse throw. The handler is
            // therefore attached only after the name has been rewritten.
            string[] contents = go.name.Split(':');

            InventoryBase inv_base = new InventoryBase();
            inv_base.type = (KGameDefine.InventoryType)(int.Parse(contents[0]));
            inv_base.id = int.Parse(contents[1]);
            inv_base.level = 0;
            KCoreManager.inst.mConnectPanel.mGotInvenInfo.SetInvenInfo(inv_base);
        }
    }
    
    /// <summary>
    /// Builds one clone per entry under parent and returns them in list order, and the caller owns
    /// the returned list. In mode 0 the Word label shows desc. In mode 1 it shows mName with a
    /// count in WordInner, and the plain sprite.Init overload is used. Any other mode leaves the
    /// labels untouched but still uses the sized Init overloads. An empty input gives an empty
    /// result.
    /// </summary>
    static List<GameObject> sCreateContains(List<ChestContainData> list_data, GameObject cloneOBJ, GameObject parent, int showWordType,
        bool allowShowDetail)
    {
        List<GameObject> content_list = new List<GameObject>();        
        
        for(int i=0; i<list_data.Count; i++)
        {
            GameObject child = (GameObject)GameObject.Instantiate(cloneOBJ);
			child.SetActive(true);
			// Default name. It is replaced below when the clone becomes clickable.
			child.name = "Contain"+i;

            // A clone is clickable only when the caller asked for it, names are shown, the
            // template has a BoxCollider to receive clicks, and the entry has an InventoryBase.
            // GetObtain sets invBase only for ITEM, GEM, HERO, PET, TREASURE_CLIP, TREASURE and
            // FRAGMENT.
            if (allowShowDetail && showWordType == 1 && child.GetComponent<BoxCollider>()!=null && list_data[i].invBase != null)
            {
                child.gameObject.name = ((int)(list_data[i].invBase.type)) + ":" + list_data[i].invBase.id;
                UIEventListener.Get(child.gameObject).onClick = BtnCallback_Click;
            }          

			// Assigning transform.parent keeps the world transform, so local scale and position
			// are reset here to give every clone the same start, with z pushed to -10.
			child.transform.parent = parent.transform;
			child.transform.localScale = Vector3.one;
			child.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);

			content_list.Add(child);
			// FindChild returns null when Word is missing, and GetComponent then throws.
			UILabel label = child.transform.FindChild("Word").GetComponent<UILabel>();
			
            switch(showWordType)
			{
				case 0: // default
					label.text = list_data[i].desc;
					break;
				case 1: // name
					label.text = list_data[i].mName;
                    UILabel label_num = child.transform.FindChild("WordInner").GetComponent<UILabel>();
                    if (label_num != null)
                    {
                        // The count is shown only above 1. For example, mNum 3 shows "3", while 1,
                        // 0 (used for random amounts) or a negative count shows nothing.
                        if (list_data[i].mNum > 1)
                        {
                            label_num.text = "" + list_data[i].mNum;
                        }
                        else
                        {
                            label_num.text = "";
                        }
                    }
					break;
			}
			KIconTextureSprite sprite = child.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
			UISprite sprite_normal = child.transform.FindChild("Img").GetComponent<UISprite>();

            // The rarity frame is optional. When the template has a Bg child with a UISprite, it
            // starts at sprite "29" and only some reward types below replace it.
            UISprite sprite_rare = null;
            Transform tr_rare = child.transform.FindChild("Bg");
            if (tr_rare != null)
            {
                sprite_rare = tr_rare.GetComponent<UISprite>();
                if (sprite_rare != null)
                {
                    sprite_rare.spriteName = "29";
                }
            }

			// Each type does one of three things. It hides the KIconTextureSprite and shows a
			// fixed Img sprite at pixel-perfect size, or it hides both icons by setting the Img
			// alpha to 0, or it hides Img and initialises the KIconTextureSprite from inven_id.
			switch(list_data[i].chest_type)
			{
			case KGameDefine.ChestType.MONEY:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_money";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.GOLD:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_gold";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.STAMINA:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_exp";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.EQUIP:
            case KGameDefine.ChestType.EQUIP_ASSIGN_WORD_NUM:
                sprite_normal.gameObject.SetActive(false);
                // With names shown the plain Init overload is used. Otherwise 60 and true are
                // passed, while HERO and CHEST pass 66 instead, and HERO passes false.
                if (showWordType == 1)
                {
                    sprite.Init(KGameDefine.InventoryType.EQUIP, list_data[i].inven_id);
                }
                else
                {
				    sprite.Init(KGameDefine.InventoryType.EQUIP, list_data[i].inven_id, 60, true);
                }
				break;
			case KGameDefine.ChestType.ITEM:
				sprite_normal.gameObject.SetActive(false);

                if (showWordType == 1)
                {
                    sprite.Init(KGameDefine.InventoryType.ITEM, list_data[i].inven_id);
                }
                else
                {
				    sprite.Init(KGameDefine.InventoryType.ITEM, list_data[i].inven_id, 60, true);
                }
                // Only item id 18 gets the rare_4 frame. Other items keep "29".
                if (sprite_rare != null && list_data[i].inven_id == 18)
                {
                    sprite_rare.spriteName = "rare_4";
                }
				break;
			case KGameDefine.ChestType.GEM:
				sprite_normal.gameObject.SetActive(false);

                if (showWordType == 1)
                {
                    sprite.Init(KGameDefine.InventoryType.GEM, list_data[i].inven_id);
                }
                else
                {
				    sprite.Init(KGameDefine.InventoryType.GEM, list_data[i].inven_id, 60, true);
                }
				break;
			case KGameDefine.ChestType.HERO:
				sprite_normal.gameObject.SetActive(false);

                if (showWordType == 1)
                {
				    sprite.Init(KGameDefine.InventoryType.HERO, list_data[i].inven_id);
                }
                else
                {
                    sprite.Init(KGameDefine.InventoryType.HERO, list_data[i].inven_id, 66, false);
                }
                // Hero rare 1, 2 and 3 map to rare_2, rare_3 and rare_4. Any other value,
                // including 0, gives rare_0. The hero id must be a key in the hero table.
                if (sprite_rare != null)
                {
                    int hero_id = list_data[i].inven_id;
                    int rare = KGameData.sJSData_HeroData[hero_id]["rare"].toInt();
                    string rare_icon = "rare_0";
                    switch (rare)
                    {
                        case 1:
                            rare_icon = "rare_2";
                            break;
                        case 2:
                            rare_icon = "rare_3";
                            break;
                        case 3:
                            rare_icon = "rare_4";
                            break;
                    }
                    sprite_rare.spriteName = rare_icon;
                }

				break;
			case KGameDefine.ChestType.PET:
				sprite_normal.gameObject.SetActive(false);

                if (showWordType == 1)
                {
                    sprite.Init(KGameDefine.InventoryType.PET, list_data[i].inven_id);
                }
                else
                {
                    sprite.Init(KGameDefine.InventoryType.PET, list_data[i].inven_id, 60, true);
                }
                // Pets use the same mapping but only for rare 1 and 2, so rare 3 falls through to
                // rare_0 here.
                if (sprite_rare != null)
                {
                    int type_id = list_data[i].inven_id;
                    int rare = KGameData.sJSData_PetData[type_id]["rare"].toInt();
                    string rare_icon = "rare_0";
                    switch (rare)
                    {
                        case 1:
                            rare_icon = "rare_2";
                            break;
                        case 2:
                            rare_icon = "rare_3";
                            break;
                    }
                    sprite_rare.spriteName = rare_icon;
                }
                break;
			case KGameDefine.ChestType.CHEST:
				sprite_normal.gameObject.SetActive(false);

                if (showWordType == 1)
                {
                    sprite.Init(KGameDefine.InventoryType.CHEST, list_data[i].inven_id);
                }
                else
                {
                    sprite.Init(KGameDefine.InventoryType.CHEST, list_data[i].inven_id, 66, true);
                }

                // Chest frames come from the chest id rather than a table. Ids 4 to 7 map in order
                // to rare_0, rare_2, rare_3 and rare_4. Ids 27 to 29 map to rare_0, rare_2 and
                // rare_3, and id 40 maps to rare_4. Any other id keeps "29". For example, chest id
                // 6 gives index 2 and so rare_3.
                if (sprite_rare != null)
                {
                    int chest_id = list_data[i].inven_id;
                    string rare_icon = "29";
                    int idx_start_in_chest_id = 4;
                    int idx_of_rare = 0;
                    if (chest_id >= 4 && chest_id <= 7)
                    {
                        idx_start_in_chest_id = 4;
                        idx_of_rare = chest_id - idx_start_in_chest_id;
                        switch (idx_of_rare)
                        {
                            case 0:
                                rare_icon = "rare_0";
                                break;
                            case 1:
                                rare_icon = "rare_2";
                                break;
                            case 2:
                                rare_icon = "rare_3";
                                break;
                            case 3:
                                rare_icon = "rare_4";
                                break;
                        }
                    }
                    else if (chest_id >= 27 && chest_id <= 29)
                    {
                        idx_start_in_chest_id = 27;
                        idx_of_rare = chest_id - idx_start_in_chest_id;
                        switch (idx_of_rare)
                        {
                            case 0:
                                rare_icon = "rare_0";
                                break;
                            case 1:
                                rare_icon = "rare_2";
                                break;
                            case 2:
                                rare_icon = "rare_3";
                                break;
                        }
                    }
                    else if (chest_id == 40)
                    {
                        rare_icon = "rare_4";
                    }

                    sprite_rare.spriteName = rare_icon;
                }
				break;

			case KGameDefine.ChestType.MONEY_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_money";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.STAMINA_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_exp";
				sprite_normal.MakePixelPerfect();	
				break;
			case KGameDefine.ChestType.EQUIP_RANDOM:
				sprite.gameObject.SetActive(false);
				// Alpha 0 hides the Img sprite without deactivating it, so neither icon is
				// visible. GetObtain returns null for this type and for ITEM_RANDOM, CHEST_RANDOM
				// and CUSTOM. These cases are therefore reached only through the public
				// SetContains overload that takes a prepared list.
				sprite_normal.alpha = 0;				
				break;
			case KGameDefine.ChestType.ITEM_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.alpha = 0;
				break;
			case KGameDefine.ChestType.GEM_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_gem";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.HERO_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_hero";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.PET_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_pet";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.CHEST_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.alpha = 0;
				break;
			
			case KGameDefine.ChestType.CUSTOM: 
				sprite.gameObject.SetActive(false);
				sprite_normal.alpha = 0;
				break;
			case KGameDefine.ChestType.EXP:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_ap";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.EXP_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_ap";
				sprite_normal.MakePixelPerfect();	
				break;
			case KGameDefine.ChestType.FAME:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_fame";
				sprite_normal.MakePixelPerfect();
				break;
			case KGameDefine.ChestType.FAME_RANDOM:
				sprite.gameObject.SetActive(false);
				sprite_normal.spriteName = "item_icon_fame";
				sprite_normal.MakePixelPerfect();	
				break;

            case KGameDefine.ChestType.TREASURE_CLIP:
                sprite_normal.gameObject.SetActive(false);
                if (showWordType == 1)
                {
                    sprite.Init(KGameDefine.InventoryType.CLIP, list_data[i].inven_id);
                }
                else
                {
                    sprite.Init(KGameDefine.InventoryType.CLIP, list_data[i].inven_id, 60, true);
                }
                // The clip's table row gives its treasure id, whose rare value is appended to
                // "rare_" as is. For example, rare 3 gives rare_3, with no offset as in the hero
                // mapping.
                if (sprite_rare != null)
                {
                    int treasure_id = KGameData.sJsData_Treasure_Clip[list_data[i].inven_id]["t_id"].toInt();
                    int rare = KGameData.sJsData_Treasure[treasure_id]["rare"].toInt();
                    string rare_icon = "rare_" + rare;
                    sprite_rare.spriteName = rare_icon;
                }
                break;
            case KGameDefine.ChestType.TREASURE:
                sprite_normal.gameObject.SetActive(false);
                if (showWordType == 1)
                {
                    sprite.Init(KGameDefine.InventoryType.TREASURE, list_data[i].inven_id);
                }
                else
                {
                    sprite.Init(KGameDefine.InventoryType.TREASURE, list_data[i].inven_id, 60, true);
                }
                if (sprite_rare != null)
                {
                    // Treasure rarity is appended directly to "rare_" with no remapping.
                    int rare = KGameData.sJsData_Treasure[list_data[i].inven_id]["rare"].toInt();
                    string rare_icon = "rare_" + rare;
                    sprite_rare.spriteName = rare_icon;
                }
                break;
            case KGameDefine.ChestType.HERO_POINT:
                sprite.gameObject.SetActive(false);
                sprite_normal.spriteName = "hero_soul_point";
                sprite_normal.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.PET_FOOD:
                sprite.gameObject.SetActive(false);                
                sprite_normal.spriteName = "food_2";
                sprite_normal.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.EXPEDITION_COIN:
                sprite.gameObject.SetActive(false);
                sprite_normal.spriteName = "expedition_coin";
                sprite_normal.MakePixelPerfect();
                break;
            case KGameDefine.ChestType.FRAGMENT:
                sprite_normal.gameObject.SetActive(false);
                // The fragment table row gives a type and an exchange list. The first exchange
                // entry is the id of the reward the fragment turns into, and that reward's icon is
                // shown.
                int frag_id = KGameData.sJSData_FragmentData[list_data[i].inven_id]["type"].toInt();
                int reward_id = KGameData.sJSData_FragmentData[list_data[i].inven_id]["exchange"][0].toInt();
                KGameDefine.InventoryType type_of_res = KGameDefine.InventoryType.HERO;
                // Types 0 to 3 pick HERO, EQUIP, PET or CHEST. Any other type stays HERO.
                if (frag_id == 0)
                {
                    type_of_res = KGameDefine.InventoryType.HERO;
                }
                else if (frag_id == 1)
                {
                    type_of_res = KGameDefine.InventoryType.EQUIP;
                }
                else if (frag_id == 2)
                {
                    type_of_res = KGameDefine.InventoryType.PET;
                }
                else if (frag_id == 3)
                {
                    type_of_res = KGameDefine.InventoryType.CHEST;
                }

                if (showWordType == 1)
                {
                    sprite.Init(type_of_res, reward_id);
                }
                else
                {
                    sprite.Init(type_of_res, reward_id, 60, true);
                }

                // The mark offset depends on the display mode. Equipment fragments replace it with
                // their own offset below.
                Vector3 pos_of_mark = new Vector3(-90f, 32f, -20f);
                if (showWordType == 1)
                {
                    pos_of_mark = new Vector3(-37f, 32f, -20f);
                }

                string img_str_for_mark = "fragment";
                if (type_of_res == KGameDefine.InventoryType.EQUIP)
                {
                    pos_of_mark = new Vector3(-83f, 15f, -20f);

                    // The fragment name is checked for three characters in turn. The first one
                    // found picks str, agi or sta, and a name with none of them keeps str.
                    string equip_name = KGameData.sJSData_FragmentData[list_data[i].inven_id]["name"].toString();
                    string equip_mark_img = "str";
                    if (equip_name.Contains("力"))
                    {
                        equip_mark_img = "str";
                    }
                    else if (equip_name.Contains("敏"))
                    {
                        equip_mark_img = "agi";
                    }
                    else if (equip_name.Contains("耐"))
                    {
                        equip_mark_img = "sta";
                    }
                    img_str_for_mark = equip_mark_img;

                    // Equipment fragments are re-initialised with the fragment's own id under the
                    // FRAGMENT type, replacing the reward icon set just above.
                    if (showWordType == 1)
                    {
                        sprite.Init(KGameDefine.InventoryType.FRAGMENT, list_data[i].inven_id);
                    }
                    else
                    {
                        sprite.Init(KGameDefine.InventoryType.FRAGMENT, list_data[i].inven_id, 60, true);
                    }
                }
                else
                {
                    // Other fragments keep the reward icon, with its scale set to 60 by 60 after
                    // Init.
                    sprite.transform.localScale = new Vector3(60f, 60f, 1f);
                }
                // The mark is added under the icon's parent, which is the clone itself because
                // FindChild only finds direct children. The mark is therefore destroyed along with
                // the clone.
                XSGameUtil.sAddFragmentIcon(sprite.transform.parent, pos_of_mark, img_str_for_mark, 50);
                break;
			}
		}
        return content_list;
    }

    /// <summary>
    /// Builds the display for a chest. Kind 1 reads entries from data, and any other kind reads
    /// them from the chest table row for id.
    /// </summary>
    public void SetContains(int kind, int id, string data)
    {
		List<ChestContainData> contain_list = GetChestContent(kind, id, data);
		this.SetContains(contain_list);
    }

    public void SetCustomContains (string data)
    {
       // custom kind 로 set contains 하기
        List<ChestContainData> contain_list = GetChestContent(1, 0, data);
        SetContains(contain_list);
    }

    /// <summary>
    /// For kind 1, everything up to and including the first '#' is a prefix and is dropped. For
    /// example, "x#a#b" leaves "a#b". With no '#', IndexOf returns -1 and the whole string is kept.
    /// For other kinds data is ignored and id must be a chest table key.
    /// </summary>
    public static List<ChestContainData> GetChestContent(int kind, int id, string data)
    {
		string real_data = string.Empty;
        if (kind == 1)
        {   // custom
            real_data = data.Substring(data.IndexOf("#")+1);
        }
        else
        {   // normal chest according to chest id
            real_data = KGameData.sJsData_ChestData[id]["data"].toString();
        }
        return GetChestContent(real_data);
    }

    /// <summary>
    /// Splits on '#' and parses each part in order. Parts that GetObtain rejects are skipped, so
    /// the result can be shorter than the part count or empty.
    /// </summary>
    private static List<ChestContainData> GetChestContent(string data)
    {
		string[] splited_data = data.Split('#');
		List<ChestContainData> contain_list = new List<ChestContainData>();
		for (int i = 0; i < splited_data.Length; i++)
		{
            if (splited_data.Length > 0)
            {
                ChestContainData obtain_data = GetObtain(splited_data[i]);
                if (obtain_data != null)
                {
                    contain_list.Add(obtain_data);
                }
            }
		}
		return contain_list;
    }
  
    /// <summary>
    /// Parses one ';'-separated entry. Field 0 is the numeric reward type. Amount-only types read
    /// their amount from field 1, while id-based types read the id from field 1 and the count from
    /// field 2. Returns null for negative types, for MONEY, GOLD and STAMINA amounts of zero or
    /// less, and for the random EQUIP, ITEM and CHEST types and CUSTOM.
    /// </summary>
    private static ChestContainData GetObtain(string splited_chest_data)
    {
        string[] buf = splited_chest_data.Split(';');
        if (buf.Length <= 0)
        {
            return null;
        }
       
        // Each entry must start with an integer, and int.Parse throws on anything else, including
        // an empty entry. A field missing for its type also throws when it is indexed.
        int type = int.Parse(buf[0]);
        if(type < 0 )
        {
            return null;
        }
       
        // The cast accepts any non-negative value. A value with no case below returns a datum with
        // only chest_type set.
        KGameDefine.ChestType chest_type = (KGameDefine.ChestType)type;
		ChestContainData datum = new ChestContainData();
		datum.chest_type = chest_type;

        switch (chest_type)
        {
            case KGameDefine.ChestType.MONEY:
                int num = int.Parse(buf[1]);
                if(num <= 0)
                {
                    return null;
                }
                // MONEY and GOLD join name and amount with no separator. The other amount types
                // use "+", and id-based types use "×" before the count.
                datum.desc = KGameDefine.MONEY_NAME + "" + num;
				datum.mName = KGameDefine.MONEY_NAME;
				datum.mNum = num;
                break;
			
            case KGameDefine.ChestType.GOLD:
                int num2 = int.Parse(buf[1]);
                if (num2 <= 0)
                {
                    return null;
                }
                datum.desc = KGameDefine.GOLD_NAME + "" + num2;
                datum.mName = KGameDefine.GOLD_NAME;
                datum.mNum = num2;
                break;
			
			case KGameDefine.ChestType.STAMINA:
				int num3 = int.Parse(buf[1]);
                if (num3 <= 0)
                {
					return null;
                }
                datum.desc = KGameDefine.AP_NAME + "+" + num3;
                datum.mName = KGameDefine.AP_NAME;
                datum.mNum = num3;
                break;
			
			case KGameDefine.ChestType.EQUIP:
                int num4 = int.Parse(buf[2]);
                int eq_id = int.Parse(buf[1]);			
				string name4 = KMulLanguage.sGetEquipName(eq_id);
				datum.inven_id = eq_id;
                datum.desc = name4 + "×" + num4;
                datum.mName = name4;
                datum.mNum = num4;
                break;

            // Field 2 is not read for this type, and the count is fixed at 1.
            case KGameDefine.ChestType.EQUIP_ASSIGN_WORD_NUM:
                int num5 = 1;
                int eq_id_2 = int.Parse(buf[1]);
                string name4_2 = KMulLanguage.sGetEquipName(eq_id_2);
                datum.inven_id = eq_id_2;
                datum.desc = name4_2 + "×" + num5;
                datum.mName = name4_2;
                datum.mNum = num5;
                break;
           
            case KGameDefine.ChestType.ITEM:
                int num1 = int.Parse(buf[2]);
                int item_id = int.Parse(buf[1]);
                string name1 = KMulLanguage.sGetItemName(item_id);
				datum.inven_id = item_id;
                datum.desc = name1 + "×" + num1;
                datum.mName = name1;
                datum.mNum = num1;
                // Item and gem inventory entries record num 1 whatever the parsed count, while
                // FRAGMENT records the count itself.
                datum.invBase = new InventoryBase();
                datum.invBase.type = KGameDefine.InventoryType.ITEM;
                datum.invBase.id = item_id;
                datum.invBase.level = 0;
                datum.invBase.num = 1;
                break;
			case KGameDefine.ChestType.GEM:
				int num2_0 = int.Parse(buf[2]);
				int gem_id = int.Parse(buf[1]);
				string name2 = KMulLanguage.sGetGemName(gem_id);

				// Optional field 3 is a level. A positive level is appended, so level 2 makes the
				// name end in "+2".
				if(buf.Length >= 4)
				{
					int lvl = int.Parse(buf[3]);
					if(lvl > 0)
					{
						name2 = name2+"+"+lvl;
					}
				}

				datum.inven_id = gem_id;
                datum.desc = name2 + "×" + num2_0;
				datum.mName = name2;
				datum.mNum = num2_0;
				datum.invBase = new InventoryBase();
				datum.invBase.type = KGameDefine.InventoryType.GEM;
				datum.invBase.id = gem_id;
				datum.invBase.level = 0;
				datum.invBase.num = 1;
				break;
			case KGameDefine.ChestType.HERO:
				int num3_0 = int.Parse(buf[2]);
				int hero_id = int.Parse(buf[1]);				
				string name3 = KMulLanguage.sGetHeroName(hero_id);

				datum.inven_id = hero_id;
                datum.desc = name3 + "×" + num3_0;
				datum.mName = name3;
				datum.mNum = num3_0;
				datum.invBase = new InventoryBase();
				datum.invBase.type = KGameDefine.InventoryType.HERO;
				datum.invBase.id = hero_id;
				datum.invBase.level = 0;
                break;
			case KGameDefine.ChestType.PET:
				int num4_0 = int.Parse(buf[2]);
				int pet_id = int.Parse(buf[1]);				
				string name4_0 = KMulLanguage.sGetPetName(pet_id);
				
				datum.inven_id = pet_id;
                datum.desc = name4_0 + "×" + num4_0;
				datum.mName = name4_0;
				datum.mNum = num4_0;
				datum.invBase = new InventoryBase();
				datum.invBase.type = KGameDefine.InventoryType.PET;
				datum.invBase.id = pet_id;
				datum.invBase.level = 0;
                break;
			case KGameDefine.ChestType.CHEST:
				int num5_0 = int.Parse(buf[2]);
				int chest_id = int.Parse(buf[1]);				
				string name6 = KMulLanguage.sGetChestName(chest_id);

				datum.inven_id = chest_id;
                datum.desc = name6 + "×" + num5_0;
				datum.mName = name6;
				datum.mNum = num5_0;
				break;

			// Random amounts display "???" and keep mNum 0, which also hides the count label in
			// name mode.
			case KGameDefine.ChestType.MONEY_RANDOM:
                datum.desc = KGameDefine.MONEY_NAME + "???";
				datum.mName = KGameDefine.MONEY_NAME;
				datum.mNum = 0;
				break;
			case KGameDefine.ChestType.STAMINA_RANDOM:
                datum.desc = KGameDefine.AP_NAME + "???";
                datum.mName = KGameDefine.AP_NAME;
                datum.mNum = 0;
                break;
			case KGameDefine.ChestType.EQUIP_RANDOM:
				return null;
			case KGameDefine.ChestType.ITEM_RANDOM:
				return null;
			case KGameDefine.ChestType.GEM_RANDOM:
				// Random gems read their count from field 1, while random heroes and pets read it
				// from field 2.
				int num8_0 = int.Parse(buf[1]);
				string name8 = KMulLanguage.sGetText("S_ELITE_RANDOM_GEM");
                datum.desc = name8 + "×" + num8_0;
				datum.mName = name8;
				datum.mNum = num8_0;
				break;
			case KGameDefine.ChestType.HERO_RANDOM:
				int num9 = int.Parse(buf[2]);
				string name9 = KMulLanguage.sGetText("S_INVEN_DATA_RANDOM_HERO");
                datum.desc = name9 + "×" + num9;
				datum.mName = name9;
				datum.mNum = num9;
				break;
			case KGameDefine.ChestType.PET_RANDOM:
				int num10 = int.Parse(buf[2]);
				string name10 = KMulLanguage.sGetText("S_INVEN_DATA_RANDOM_PET");
                datum.desc = name10 + "×" + num10;
				datum.mName = name10;
				datum.mNum = num10;
				break;
			case KGameDefine.ChestType.CHEST_RANDOM:
				return null;
				
			case KGameDefine.ChestType.CUSTOM:
				return null;
				
			case KGameDefine.ChestType.EXP:
				int num12 = int.Parse(buf[1]);
				string name12 = KMulLanguage.sGetText("S_EXP_NAME");
				datum.desc = name12+"+"+num12;
				datum.mName = name12;
				datum.mNum = num12;
				break;
			
			case KGameDefine.ChestType.EXP_RANDOM:
				string name13 = KMulLanguage.sGetText("S_EXP_NAME");
				datum.desc = name13+"+???";
				datum.mName = name13;
				datum.mNum = 0;
				break;
			
			case KGameDefine.ChestType.FAME:
				int num14 = int.Parse(buf[1]);
				datum.desc = KGameDefine.FAME_NAME+"+"+num14;
				datum.mName = KGameDefine.FAME_NAME;
				datum.mNum = num14;						
				break;
			case KGameDefine.ChestType.FAME_RANDOM:
				datum.desc = KGameDefine.FAME_NAME+"+???";
				datum.mName = KGameDefine.FAME_NAME;
				datum.mNum = 0;
				break;

            case KGameDefine.ChestType.TREASURE_CLIP:
                int num41 = int.Parse(buf[2]);
                int clip_id = int.Parse(buf[1]);
                string name41 = KMulLanguage.sGetTreasureClipName(clip_id);

                datum.inven_id = clip_id;
                datum.desc = name41 + "×" + num41;
                datum.mName = name41;
                datum.mNum = num41;
                datum.invBase = new InventoryBase();
                datum.invBase.type = KGameDefine.InventoryType.CLIP;
                datum.invBase.id = clip_id;
                datum.invBase.level = 0;
                break;
            case KGameDefine.ChestType.TREASURE:
                int num42 = int.Parse(buf[2]);
                int treasure_id = int.Parse(buf[1]);
                string name42 = KMulLanguage.sGetTreasureAoYiName(treasure_id);

                datum.inven_id = treasure_id;
                datum.desc = name42 + "×" + num42;
                datum.mName = name42;
                datum.mNum = num42;
                datum.invBase = new InventoryBase();
                datum.invBase.type = KGameDefine.InventoryType.TREASURE;
                datum.invBase.id = treasure_id;
                datum.invBase.level = 0;
                break;
            case KGameDefine.ChestType.HERO_POINT:
                int num43 = int.Parse(buf[1]);
                datum.desc = KGameDefine.HERO_POINT_NAME + "+" + num43;
                datum.mName = KGameDefine.HERO_POINT_NAME;
                datum.mNum = num43;
                break;
            case KGameDefine.ChestType.EXPEDITION_COIN:
                int num44 = int.Parse(buf[1]);
                datum.desc = KGameDefine.EXPEDITION_NAME + "+" + num44;
                datum.mName = KGameDefine.EXPEDITION_NAME;
                datum.mNum = num44;
                break;
            case KGameDefine.ChestType.PET_FOOD:
                int num45 = int.Parse(buf[1]);
                datum.desc = KGameDefine.PET_FOOD_NAME + "+" + num45;
                datum.mName = KGameDefine.PET_FOOD_NAME;
                datum.mNum = num45;
                break;
            case KGameDefine.ChestType.FRAGMENT:
                int num46 = int.Parse(buf[2]);
                int fragment_id = int.Parse(buf[1]);
                // Fragment names come straight from the fragment table rather than from the
                // localisation lookups used by the other types.
                string name46 = KGameData.sJSData_FragmentData[fragment_id]["name"].toString();

                datum.inven_id = fragment_id;
                datum.desc = name46 + "×" + num46;
                datum.mName = name46;
                datum.mNum = num46;
                datum.invBase = new InventoryBase();
                datum.invBase.type = KGameDefine.InventoryType.FRAGMENT;
                datum.invBase.id = fragment_id;
                datum.invBase.num = num46;
                break;
		}
        return datum;
    }

    /// <summary>
    /// Builds clickable clones for a reward string supplied by the caller. The string is always
    /// parsed as kind 1, so text before the first '#' is dropped. No ChestContainScript tracks
    /// these clones, so the caller must destroy them.
    /// </summary>
    public static List<GameObject> sKCreateChestAwardObjs(string str, GameObject cloneOBJ, GameObject parent, int showWordType)
    {
        List<ChestContainData> contain_list = GetChestContent(1, 0, str);
        List<GameObject> obj_list = sCreateContains(contain_list, cloneOBJ, parent, showWordType, true);
        return obj_list;
    }

    /// <summary>
    /// Parsed form of one reward entry. inven_id is set only for id-based types, and invBase only
    /// for the types that can open an info view. desc is the label text for mode 0, and mName and
    /// mNum are used for mode 1.
    /// </summary>
    public class ChestContainData
    {
		public KGameDefine.ChestType chest_type;
		public int    inven_id;
        public string desc;
        public int    mNum;
        public string mName;
		public InventoryBase invBase;
    }
}
