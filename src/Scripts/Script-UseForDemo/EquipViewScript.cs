/*
 * Shows another character's profile in a popup: name, level, up to five heroes, the selected
 * hero's stats and ten equipment slots, plus one action button for adding a friend or starting a
 * PK fight. InitEquipView asks the server for the data, while InitEquipViewByJsonData takes data
 * the caller already has and also fills the skill grids. Both routes call BaseInit first and then
 * NCDCallback_Open, which loads shared state: mercenary indices, an equipment table per hero and
 * hero data by list_id. Choosing a hero button changes _now_hero_at and redraws the buttons, stats
 * and equipment from that state.
 */
using UnityEngine;
using System.Collections;

public class EquipViewScript : MonoBehaviour
{
    public GameObject frame;
    public GameObject info;
    public GameObject equipButtons;
    public GameObject herosbuttons;
    public GameObject closeButton;
    /// <summary>
    /// Taken from the connect panel on the first equipment click and reused after that.
    /// </summary>
    private GotInvenInfoScript gotInven;

    public GameObject empty_avator;
    public GameObject empty_pet;
    public GameObject empty_armor;
    public GameObject empty_helmet;
    public GameObject empty_accessory;
    public GameObject empty_hand;
    public GameObject empty_waist;
    public GameObject empty_boot;
    public GameObject empty_weapon;
    public GameObject empty_ring;

    // heros and skill btn
    public GameObject herosObjs;
    public GameObject skillObjs;

    /// <summary>
    /// The character being viewed. It goes into the open request and the friend or PK action, and
    /// is checked against the logged-in character to hide the add-friend button.
    /// </summary>
    private long _char_uid;
    /// <summary>
    /// One row per hero in the battle list (five rows of ten). The row is chosen by _now_hero_at
    /// and the column by the last digit of a slot number. NCDCallback_Open fills it, and empty
    /// cells stay null.
    /// </summary>
    private InventoryBase[][] _equip_list;
    /// <summary>
    /// One entry per hero button. Each holds a negated mercen_arr value and is used as an index
    /// into _hero_data_list.
    /// </summary>
    private int[] _mercen_list;
    /// <summary>
    /// Indexed by each entry's list_id, not by its order in the JSON, so list_id must fall in 0 to
    /// count - 1.
    /// </summary>
    private SKHeroData[] _hero_data_list;
    private int _lead_id;
    /// <summary>
    /// Index of the selected hero in both _hero_data_list and _equip_list. It starts at the lead
    /// hero.
    /// </summary>
    private int _now_hero_at;

    /// <summary>
    /// The 3D hero model. It is created once by CreateSKHeroObj and reloaded on later hero changes.
    /// </summary>
    private SKHeroObjBase _hero;

    private UIButton mButtonFunction;
    private UILabel mLabel_ButtonText;
    public enum ButtonType
    {
        NONE,
        AddFriend,
        PK,
    }
    private ButtonType mButtonType;
    public enum EquipViewType
    {
        Normal,
        ShowOneAndSkill,
    }
    private EquipViewType viewType;

    /// <summary>
    /// Finds the action button under Frame/Button. mButtonFunction is read in NCDCallback_Open, so
    /// Start must have run before either init method reaches that callback.
    /// </summary>
    void Start()
    {
        var btnObject = transform.FindChild("Frame").FindChild("Button").gameObject;
        mLabel_ButtonText = btnObject.transform.FindChild("Label").GetComponent<UILabel>();
        mButtonFunction = btnObject.GetComponent<UIButton>();
        UIEventListener.Get(mButtonFunction.gameObject).onClick = BtnCallback_Function;
    }
    public void InitEquipView(long char_uid)
    {
        InitEquipView(char_uid, EquipViewScript.ButtonType.AddFriend);
    }
    /// <summary>
    /// viewType is set before the request is sent, so NCDCallback_Open can read it when the reply
    /// arrives and show the hero buttons instead of the skills.
    /// </summary>
    public void InitEquipView(long char_uid, EquipViewScript.ButtonType type)
    {
        viewType = EquipViewScript.EquipViewType.Normal;
        BaseInit(char_uid, type);
        KCoreManager.GetInst().mConnectPanel.Connect(NetAction.GAME_EQUIP_VIEW_OPEN, GNID_open, NCDCallback_Open);
    }
    /// <summary>
    /// Resets the selection and allocates an empty 5x10 equipment table. NCDCallback_Open writes
    /// into it, so this must run before every open.
    /// </summary>
    private void BaseInit(long char_uid, EquipViewScript.ButtonType type)
    {
        this._lead_id = 0;
        this._now_hero_at = 0;
        this.mButtonType = type;
        this._char_uid = char_uid;
        this._equip_list = new InventoryBase[5][];
        for (int i = 0; i < this._equip_list.Length; i++)
        {
            this._equip_list[i] = new InventoryBase[10];
        }
    }
    /// <summary>
    /// viewType is set before the synchronous NCDCallback_Open call so that the skill panel, not
    /// the hero buttons, is shown.
    /// </summary>
    public void InitEquipViewByJsonData(long char_uid, EquipViewScript.ButtonType type, LitJson.JsonData data)
    {
        BaseInit(char_uid, type);
        viewType = EquipViewScript.EquipViewType.ShowOneAndSkill;
        NCDCallback_Open(data);

        // Seven skill grids, named "0" to "6". An id of -1 marks a grid to hide.
        int count = 7;
        int[,] skillData = new int[count, 2];
        for (int i = 0; i < count; i++)
        {
            skillData[i, 0] = -1;
        }
        // skill_data is a list of "id,value" pairs separated by ';'. For example, "5,2;;7,1" fills
        // grid 0 with (5,2), leaves grid 1 hidden because its entry has no comma, and fills grid 2
        // with (7,1).
        string[] skillDataStr = data["skill_data"].GetString().Split(';');
        for (int i = 0; i < skillDataStr.Length; i++)
        {
            string[] skillStr = skillDataStr[i].Split(',');
            if (skillStr.Length > 1)
            {
                skillData[i, 0] = int.Parse(skillStr[0]);
                skillData[i, 1] = int.Parse(skillStr[1]);
            }
        }
        var grids = transform.FindChild("Frame").FindChild("SkillGrids");
        for (int i = 0; i < count; i++)
        {
            var dataId = skillData[i, 0];
            var gridScript = (SkillGrid)grids.FindChild("" + i).GetComponent<SkillGrid>();
            if (dataId >= 0)
            {
                gridScript.gameObject.SetActive(true);
                gridScript.SetGrid(dataId, skillData[i, 1]);
            }
            else
            {
                gridScript.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// The request body for GAME_EQUIP_VIEW_OPEN. It only names the target character.
    /// </summary>
    private string GNID_open()
    {
        SimpleJSON.JSONClass jSon = new SimpleJSON.JSONClass();
        jSon["target_cuid"].AsLong = this._char_uid;
        return jSon.ToJsonString();
    }
    /// <summary>
    /// Fills the popup from the server reply or the caller's JSON. It reads mercenaries, equipment
    /// and battle heroes into fields, then redraws. The lead hero becomes the first selection.
    /// </summary>
    private void NCDCallback_Open(LitJson.JsonData jsonData)
    {
        frame.SetActive(true);

        info.transform.FindChild("IDValue").GetComponent<UILabel>().text = jsonData["id"].toString();
        info.transform.FindChild("NameValue").GetComponent<UILabel>().text = jsonData["char_name"].toString();
        info.transform.FindChild("LevelValue").GetComponent<UILabel>().text = jsonData["level"].toInt() + "";

        int mercen_count = jsonData["mercen_arr"].Count;
        this._mercen_list = new int[mercen_count];
        for (int i = 0; i < mercen_count; i++)
        {
            // Each value is negated before use, and the result is used directly as a hero index in
            // InitHerosBtn and ChangeHeroOnClick.
            this._mercen_list[i] = jsonData["mercen_arr"][i].toInt() * (-1);
        }
        int equips_count = jsonData["equips"].Count;
        for (int i = 0; i < equips_count; i++)
        {
            // The slot number is negative. Dividing by -10 and subtracting 1 gives the hero row,
            // and the last digit of its negation gives the column. For example, -23 / -10 = 2,
            // minus 1 gives row 1, and 23 % 10 = 3 gives column 3.
            int list_id = jsonData["equips"][i]["slot_num"].toInt() / (-10) - 1;
            int list_at = -1 * jsonData["equips"][i]["slot_num"].toInt() % 10;
            var invenBase = new InventoryBase(jsonData["equips"][i]);
            this._equip_list[list_id][list_at] = invenBase;
        }
        int battle_count = jsonData["battle_list"].Count;
        this._hero_data_list = new SKHeroData[battle_count];
        for (int i = 0; i < battle_count; i++)
        {
            int index = jsonData["battle_list"][i]["list_id"].toInt();
            this._hero_data_list[index] = new SKHeroData(jsonData["battle_list"][i]);
            // If more than one entry is flagged as lead, the last one wins. With none flagged, the
            // selection stays at 0 from BaseInit.
            if (this._hero_data_list[index].is_lead == true)
            {
                this._lead_id = index;
                this._now_hero_at = _lead_id;
            }
        }
        UIEventListener.Get(closeButton).onClick = CloseOnClick;
        InitHerosBtn();
        InitInfo();
        InitEquip();

        // The button is shown first, and each case below may hide it again.
        mButtonFunction.gameObject.SetActive(true);
        switch (this.mButtonType)
        {
            case ButtonType.AddFriend:
                // Adding yourself as a friend is not offered, so the button is hidden when viewing
                // your own character.
                if (ValvaVio_Caches.sLoginCharInfo.char_uid == _char_uid)
                    mButtonFunction.gameObject.SetActive(false);
                else
                    mLabel_ButtonText.text = KMulLanguage.sGetText("S_K_FRIEND_PANEL_HINT_8");
                break;
            case ButtonType.PK:
                mLabel_ButtonText.text = KMulLanguage.sGetText("S_K_FRIEND_PANEL_HINT_9");
                break;
            case ButtonType.NONE:
            default:
                mButtonFunction.gameObject.SetActive(false);
                break;
        }
        // Both objects are optional. When either is unassigned, neither is toggled.
        if (herosObjs != null && skillObjs != null)
        {
            if (viewType == EquipViewType.Normal)
            {
                herosObjs.SetActive(true);
                skillObjs.SetActive(false);
            }
            else
            {
                herosObjs.SetActive(false);
                skillObjs.SetActive(true);
            }
        }

        // The parent panel is refreshed so the changed widgets are redrawn.
        frame.transform.parent.GetComponent<UIPanel>().Refresh();
    }
    /// <summary>
    /// This only hides the frame. The loaded data stays in the fields until the next init.
    /// </summary>
    void CloseOnClick(GameObject sender)
    {
        frame.SetActive(false);
    }

    /// <summary>
    /// Draws five hero buttons. A slot past the mercenary count shows a lock and gets no click
    /// handler. A slot whose hero index is past the hero list shows an unknown mark. Otherwise the
    /// hero icon is shown, plus a lord mark for the lead hero. The button matching _now_hero_at is
    /// drawn white and the rest gray.
    /// </summary>
    private void InitHerosBtn()
    {
        var btn1 = herosbuttons.transform.FindChild("Hero1").gameObject;
        var btn2 = herosbuttons.transform.FindChild("Hero2").gameObject;
        var btn3 = herosbuttons.transform.FindChild("Hero3").gameObject;
        var btn4 = herosbuttons.transform.FindChild("Hero4").gameObject;
        var btn5 = herosbuttons.transform.FindChild("Hero5").gameObject;

        GameObject[] btnList = new GameObject[] { btn1, btn2, btn3, btn4, btn5 };
        int mercenLength = this._mercen_list.Length;
        for (int i = 0; i < btnList.Length; i++)
        {
            var iconSprite = btnList[i].transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
            btnList[i].transform.FindChild("Lord").GetComponent<UISprite>().alpha = 0;
            int heroIndex = i;
            if (i >= mercenLength)
            {
                iconSprite.Init(KGameDefine.InventoryType.NONE, 0);
                btnList[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0;
                btnList[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 1;
            }
            else
            {
                heroIndex = _mercen_list[i];
                if (heroIndex < this._hero_data_list.Length)
                {
                    var heroData = this._hero_data_list[heroIndex];
                    iconSprite.Init(KGameDefine.InventoryType.HERO, heroData.hero_id, 90, false);
                    btnList[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0;
                    btnList[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0;
                    if (heroData.is_lead == true)
                    {
                        btnList[i].transform.FindChild("Lord").GetComponent<UISprite>().alpha = 1;
                    }
                }
                else
                {
                    iconSprite.Init(KGameDefine.InventoryType.NONE, 0);
                    btnList[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 1;
                    btnList[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0;
                }
                // This uses assignment, not +=, so redrawing after each hero change does not stack
                // handlers.
                UIEventListener.Get(btnList[i]).onClick = ChangeHeroOnClick;
            }
            if (_now_hero_at == heroIndex)
            {
                btnList[i].transform.FindChild("BG").GetComponent<UISprite>().color = Color.white;
                btnList[i].transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.white;
            }
            else
            {
                btnList[i].transform.FindChild("BG").GetComponent<UISprite>().color = Color.gray;
                btnList[i].transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.gray;
            }
        }
    }
    /// <summary>
    /// Takes the button position from its name: "Hero3" gives 3 - 1 = 2. It then maps that position
    /// through _mercen_list to a hero index and redraws everything for the new selection.
    /// </summary>
    void ChangeHeroOnClick(GameObject sender)
    {
        int index = int.Parse(sender.name.Substring("Hero".Length)) - 1;
        if (index < this._hero_data_list.Length)
        {
            int heroIndex = this._mercen_list[index];
            if (heroIndex < this._hero_data_list.Length)
            {
                this._now_hero_at = heroIndex;
                InitHerosBtn();
                InitInfo();
                InitEquip();

                frame.transform.parent.GetComponent<UIPanel>().Refresh();
            }
        }
    }
    /// <summary>
    /// Nothing is written when the selected index is past the hero list, so the labels keep their
    /// previous text.
    /// </summary>
    private void InitInfo()
    {
        if (_now_hero_at < this._hero_data_list.Length)
        {
            var heroData = this._hero_data_list[this._now_hero_at];
            var heroName = heroData.hero_name;
            info.transform.FindChild("Hero").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_HERO") + ":" + heroName;
            if (heroData.is_lead == true)
            {
                info.transform.FindChild("Lead").GetComponent<UILabel>().text = KGameDefine.RED_WORD + "(" + KMulLanguage.sGetText("S_LORD") + ")";
            }
            else
            {
                info.transform.FindChild("Lead").GetComponent<UILabel>().text = KGameDefine.RED_WORD + "";
            }


            int str = heroData.str, att_max = heroData.att_max, att_min = heroData.att_min,
                agi = heroData.agi, speed = heroData.speed, sta = heroData.sta,
                hp = heroData.hp, sp = heroData.sp;
            // Each label stacks several values on lines. The double newline leaves a blank row
            // between str and agi to match the layout next to it.
            info.transform.FindChild("FirstValue").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + str + "\n\n" + agi;
            info.transform.FindChild("TranslateFirstValue").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + att_min + "\n" + att_max + "\n" + speed;
            info.transform.FindChild("FirstValue2").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + sta + "";
            info.transform.FindChild("TranslateFirstValue2").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + hp + "\n" + sp;

            int pierce = heroData.pierce, hit = heroData.hit, block = heroData.block,
                breaK = heroData.brk, defence = heroData.defence;
            int evade = heroData.evade, crit = heroData.crit, tough = heroData.tough;

            info.transform.FindChild("SecondValue").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + hit + "\n" + breaK + "\n" + pierce + "\n" + crit;
            info.transform.FindChild("SecondValue2").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + evade + "\n" + defence + "\n" + block + "\n" + tough;
        }
    }
    /// <summary>
    /// Shows the item for this body slot of the selected hero, or the empty placeholder. The column
    /// is the last digit of the negated body slot: for example, -23 gives 3.
    /// </summary>
    private void SetInvenGrid(InventoryGrid grid, GameObject empty_grid, int bodySlot)
    {
        int _slot = bodySlot * -1 % 10;
        if (_now_hero_at >= _equip_list.Length || _equip_list[_now_hero_at] == null)
        {
            grid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
            empty_grid.SetActive(true);
            return;
        }
        if (_slot >= _equip_list[_now_hero_at].Length || _equip_list[_now_hero_at][_slot] == null)
        {
            grid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
            empty_grid.SetActive(true);
            return;
        }
        grid.GetComponent<InventoryGrid>().SetInventoryData(_equip_list[_now_hero_at][_slot]);
        empty_grid.SetActive(false);
        // The handler is only set when an item exists, but it is never removed. A grid that later
        // turns empty keeps it, and EquipmentOnBodyOnClick's own null checks then stop the click.
        UIEventListener.Get(grid.gameObject).onClick = EquipmentOnBodyOnClick;
    }
    private void InitEquip()
    {
        Transform _equipButtons = equipButtons.transform;
        GameObject btnAvator = _equipButtons.FindChild("Avator").gameObject;
        // The slot codes -10 to -19 passed here match the names mapped back in
        // EquipmentOnBodyOnClick. CharInventoryData.GetBodySlot combines each code with the
        // selected hero.
        int bodySlot = CharInventoryData.GetBodySlot(-10, _now_hero_at);
        SetInvenGrid(btnAvator.GetComponent<InventoryGrid>(), empty_avator, bodySlot);

        GameObject btnHelmet = _equipButtons.FindChild("Helmet").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-11, _now_hero_at);
        SetInvenGrid(btnHelmet.GetComponent<InventoryGrid>(), empty_helmet, bodySlot);

        GameObject btnAccessory = _equipButtons.FindChild("Accessory").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-12, _now_hero_at);
        SetInvenGrid(btnAccessory.GetComponent<InventoryGrid>(), empty_accessory, bodySlot);

        GameObject btnWeapon = _equipButtons.FindChild("Weapon").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-13, _now_hero_at);
        // The weapon id is looked up with the same checks as SetInvenGrid so the 3D model can hold
        // the equipped weapon. It stays -1 when the slot is empty.
        int weapon_id = -1;
        int _slot = bodySlot * -1 % 10;
        if (_now_hero_at < _equip_list.Length && _equip_list[_now_hero_at] != null && _slot < _equip_list[_now_hero_at].Length && _equip_list[_now_hero_at][_slot] != null)
        {
            weapon_id = _equip_list[_now_hero_at][_slot].id;
        }
        SetInvenGrid(btnWeapon.GetComponent<InventoryGrid>(), empty_weapon, bodySlot);

        GameObject btnArmor = _equipButtons.FindChild("Armor").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-14, _now_hero_at);
        SetInvenGrid(btnArmor.GetComponent<InventoryGrid>(), empty_armor, bodySlot);

        GameObject btnHand = _equipButtons.FindChild("Hand").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-15, _now_hero_at);
        SetInvenGrid(btnHand.GetComponent<InventoryGrid>(), empty_hand, bodySlot);

        GameObject btnRing = _equipButtons.FindChild("Ring").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-16, _now_hero_at);
        SetInvenGrid(btnRing.GetComponent<InventoryGrid>(), empty_ring, bodySlot);

        GameObject btnBoot = _equipButtons.FindChild("Boot").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-17, _now_hero_at);
        SetInvenGrid(btnBoot.GetComponent<InventoryGrid>(), empty_boot, bodySlot);

        GameObject btnWaist = _equipButtons.FindChild("Waist").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-18, _now_hero_at);
        SetInvenGrid(btnWaist.GetComponent<InventoryGrid>(), empty_waist, bodySlot);

        GameObject btnPet = _equipButtons.FindChild("Pet").gameObject;
        bodySlot = CharInventoryData.GetBodySlot(-19, _now_hero_at);
        SetInvenGrid(btnPet.GetComponent<InventoryGrid>(), empty_pet, bodySlot);


        if (_now_hero_at < _hero_data_list.Length)
        {
            SKHeroData heroData = _hero_data_list[_now_hero_at];
            // The first display builds the model through a delayed coroutine. Later hero changes
            // reload the existing model with the new hero and weapon.
            if (_hero == null)
            {
                StartCoroutine(CreateSKHeroObj(weapon_id, _equipButtons.transform));
            }
            else
            {
                KCoreManager.sDelayLoadSKHero(this, _hero, heroData.hero_id, weapon_id);
            }
        }
        else
        {
            // With no hero data for the selection, the existing model is hidden rather than
            // destroyed.
            if(_hero != null)
                _hero.SetActive(false);
        }
    }
    /// <summary>
    /// Waits 0.1 seconds, then creates the model under the given transform. The selection is
    /// checked again after the wait because a hero change during the delay can move _now_hero_at.
    /// </summary>
    IEnumerator CreateSKHeroObj(int weapon_id, Transform transform)
    {
        yield return new WaitForSeconds(0.1f);

        if (_now_hero_at < _hero_data_list.Length && _hero_data_list[_now_hero_at] != null)
        {
            var now_hero_data = _hero_data_list[_now_hero_at];
            _hero = new SKHeroObjBase(this, now_hero_data.hero_id, weapon_id);
            _hero.SetParent(transform);
            _hero.SetTransform(new Vector3(10, -121, 1), new Vector3(1, 1, 0));
            _hero.SetLayer("GameUI");
        }
    }
    /// <summary>
    /// Maps the grid name back to its code (-10 to -19), then turns it into a column with -code -
    /// 10. For example, "Weapon" gives -13, then 13 - 10 = 3. An unknown name keeps -10, which is
    /// column 0. The item, if any, is shown in the shared inventory info panel.
    /// </summary>
    void EquipmentOnBodyOnClick(GameObject sender)
    {
        string btnName = sender.name;
        int bodySlot = -10;
        if (btnName == "Avator")
            bodySlot = -10;
        else if (btnName == "Helmet")
            bodySlot = -11;
        else if (btnName == "Accessory")
            bodySlot = -12;
        else if (btnName == "Weapon")
            bodySlot = -13;
        else if (btnName == "Armor")
            bodySlot = -14;
        else if (btnName == "Hand")
            bodySlot = -15;
        else if (btnName == "Ring")
            bodySlot = -16;
        else if (btnName == "Boot")
            bodySlot = -17;
        else if (btnName == "Waist")
            bodySlot = -18;
        else if (btnName == "Pet")
            bodySlot = -19;

        bodySlot = bodySlot * (-1) - 10;

        if (_now_hero_at >= _equip_list.Length || _equip_list[_now_hero_at] == null)
        {
            return; // no item
        }
        if (bodySlot >= _equip_list[_now_hero_at].Length || _equip_list[_now_hero_at][bodySlot] == null)
        {
            return; // no item
        }
        if (gotInven == null)
        {
            gotInven = KCoreManager.GetInst().mConnectPanel.mGotInvenInfo;
        }
        gotInven.SetInvenInfo(_equip_list[_now_hero_at][bodySlot]);
    }


    //----------- BUTTON FUNCTION ----------------

    private void ClosePanel()
    {
        CloseOnClick(null);
    }
    /// <summary>
    /// Runs when the friend request succeeds: it shows a confirmation hint, then closes the popup.
    /// </summary>
    private void NCDCallback_FRIEND_NET_REQUEST(LitJson.JsonData jsonData)
    {
        KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_K_FRIEND_PANEL_HINT_3"));
        ClosePanel();
    }
    /// <summary>
    /// Action for the single button, chosen by the type given at init. AddFriend sends a friend
    /// request of type 0 and closes the popup whether the request succeeds or fails. PK starts a
    /// friend battle against the viewed character. NONE does nothing.
    /// </summary>
    public void BtnCallback_Function(GameObject go)
    {
        switch (this.mButtonType)
        {
            case ButtonType.AddFriend:
                SimpleJSON.JSONClass json_req = new SimpleJSON.JSONClass();
                json_req["type"].AsInt = 0;
                json_req["opposite_char_uid"].AsLong = _char_uid;
                KCoreManager.GetInst().mConnectPanel.ConnectWithStr(NetAction.FRIEND_NET_REQUEST, json_req.ToJsonString(), NCDCallback_FRIEND_NET_REQUEST, ClosePanel);
                break;
            case ButtonType.PK:
                SKBattleDataManager.StartFriend(KCoreManager.GetInst().mConnectPanel, _char_uid);
                break;
            default:
                break;
        }
            
    }
}
