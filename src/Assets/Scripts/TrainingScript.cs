/*
 * Runs the training screen: it loads the player's training state from the server, shows a user
 * panel with a live experience estimate, and lets the player train alone or take, rob and protect
 * seats in shared rooms. EnterTraining must run before InitTraining, because InitHall uses the
 * hall buttons that EnterTraining finds. The server callbacks copy `training_type`, `start_time`,
 * `expire_time` and sometimes `rob_num` into shared fields, then redraw the views. Room seats live
 * in one flat array, indexed as room times seat count plus seat. The view builders destroy their
 * old cloned rows before they instantiate new ones.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Every server call goes through `_connectPanel` and every window switch through
/// `_attributeManager`. Neither is declared in this class, so both come from ModuleWindowBase.
/// </summary>
public class TrainingScript : ModuleWindowBase 
{

    /// <summary>
    /// Root of the hall view. The FindChild paths used throughout are resolved against the scene
    /// hierarchy, so renaming a child there makes these lookups return null.
    /// </summary>
    public GameObject _trainingWindow;
    public GameObject _roomWindow;
    public GameObject _protectSelect;

    /// <summary>
    /// Template for the room rows that InitRooms clones. InitTraining deactivates it, and each
    /// clone is activated on its own, so the template never shows in the grid.
    /// </summary>
    public GameObject _cRoomObj;
    /// <summary>
    /// Holds the room clones now in the hall grid, so the next rebuild can destroy them.
    /// InitTraining creates the list, so InitHall and InitRooms must not run before it.
    /// </summary>
    private ArrayList _room_list;

    /// <summary>
    /// Template for the seat rows that InitSpots and InitPersonalRoom clone. Like the room
    /// template, it stays inactive.
    /// </summary>
    public GameObject _cSpotObj;
    /// <summary>
    /// Holds the seat clones now in the room window. Each seat view destroys and clears them before
    /// building new ones, so only one set is visible at a time.
    /// </summary>
    private ArrayList _spot_list;

    /// <summary>
    /// Mirrors the server's `training_type`. NONE means the player is not training, and it also
    /// stops Update from refreshing the experience label.
    /// </summary>
    private KGameDefine.TrainingType _now_training_type = KGameDefine.TrainingType.NONE;
    /// <summary>
    /// Server timestamp in seconds for when training began. The code compares it with
    /// XSGameUtil.sGetNowTimestamp and with durations in hours times 3600.
    /// </summary>
    private int _my_start = 0;
    /// <summary>
    /// Server timestamp in seconds for when training ends. A value below the current timestamp is
    /// treated as finished, and the button then collects the reward instead of stopping.
    /// </summary>
    private int _my_expire = 0;
    /// <summary>
    /// Robs the player has left. BattleOnClick refuses to attack another player's seat when this is
    /// 0 or less. It is refreshed only by the GET_CHAR, personal occupy and finish replies, not by
    /// the room replies.
    /// </summary>
    private int _my_rob_num = 0;

    /// <summary>
    /// Index of the room being viewed. RoomOnClick parses it from the row name, and InitTraining
    /// resets it to -1. GNID_Enter_Room, GNID_Train, InitSpots and BattleOnClick all read it.
    /// </summary>
    private int _now_room_id = -1;
    /// <summary>
    /// Seat index within the current room, parsed from the seat row name before a train or battle
    /// request.
    /// </summary>
    private int _now_spot_id = -1;

    /// <summary>
    /// Flat seat table with entry index = server `spot_id` - 1, so room r covers indices r*SEATNUM
    /// to r*SEATNUM+SEATNUM-1. Null entries are empty seats.
    /// </summary>
    private SpotInfo[] _room_info_arr = null;

    /// <summary>
    /// Keeps the finish reply's `skill_update` until the player dismisses the experience dialog.
    /// </summary>
    private LitJson.JsonData _levelup_info;
    /// <summary>
    /// Cached "Hall" child of the training window. EnterTraining sets it, and InitHall uses it
    /// without a null check.
    /// </summary>
    private GameObject _hall_btns;
    /// <summary>
    /// Cached "BackToHallBtn". InitHall finds it once and sets its label then. Its visibility
    /// toggles between the hall (hidden) and the room list (shown).
    /// </summary>
    private GameObject _back2hall_btn;



    /// <summary>
    /// First step of opening the screen: caches the hall buttons, then asks the server for the
    /// character's training state.
    /// </summary>
    public void EnterTraining()
    {
        if (_hall_btns == null)
        {
            // Looked up only once. Later calls reuse the cached object.
            _hall_btns = _trainingWindow.transform.FindChild("Hall").gameObject;
        }

        // The request body comes from GNID_GET_CHAR, and the reply goes to NCDCallback_GET_CHAR.
        _connectPanel.Connect(
            NetAction.GAME_TRAINING_GET_CHAR,
            new GetNetActionData(GNID_GET_CHAR),
            new NetConnectSuccesCallback(NCDCallback_GET_CHAR));
    }

    /// <summary>
    /// Resets the screen to the hall view: sets the title, makes sure both clone lists exist, hides
    /// the secondary windows and templates, and forgets the selected room and seat.
    /// </summary>
    public void InitTraining()
    {
        _trainingWindow.transform.FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_TRAINING");

        // Created lazily so that reopening the screen keeps the same lists. The clones in them are
        // still cleaned up by the rebuild loops.
        if (this._room_list == null)
        {
            this._room_list = new ArrayList();
        }
        if (this._spot_list == null)
        {
            this._spot_list = new ArrayList();
        }

        this._trainingWindow.SetActive(true);
        this._roomWindow.SetActive(false);
        this._protectSelect.SetActive(false);
        // The templates stay hidden here. Only their instantiated copies are shown.
        this._cRoomObj.SetActive(false);
        this._cSpotObj.SetActive(false);

        // Set to -1 so no earlier room or seat selection is carried into this visit.
        this._now_room_id = -1;
        this._now_spot_id = -1;

        // Needs `_hall_btns`, so EnterTraining must already have run.
        InitHall();

        UIEventListener.Get(this._trainingWindow.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject).onClick = this.TrainingCloseBtnOnClick;
    }


    private float _countDeltaTime;
    /// <summary>
    /// While training is active, redraws the experience estimate about once a second rather than
    /// every frame.
    /// </summary>
    void Update()
    {
        if (this._now_training_type != KGameDefine.TrainingType.NONE)
        {
            // Adds up frame time until more than one second has passed.
            this._countDeltaTime += Time.deltaTime;
            if (this._countDeltaTime > 1.0f)
            {
                // Converts the configured training length from hours to seconds. For example, a
                // configured value of 8 gives 8*60*60 = 28800.
                int fin_time = KGameData.sJsObjData_GameStaticValues["TRAINING_TRAINING_TIME"].toInt() * 60 * 60;
                int charLevel = ValvaVio_Caches.sCharData.mLevel;

                int nowTimestamp = XSGameUtil.sGetNowTimestamp();

                // Updates the label only while the elapsed time is within the training length.
                // After that, the label keeps its last value until InitUserInfo redraws it.
                if (nowTimestamp - this._my_start <= fin_time)
                {
                    int[] exp_arr = this.GetGainExp();
                    Debug.Log("gain:" + exp_arr[0] + "   " + exp_arr[1]);
                    this._trainingWindow.transform.FindChild("UserInfo").FindChild("Exp").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EXP_NAME") + ":";
                    this._trainingWindow.transform.FindChild("UserInfo").FindChild("Fame").GetComponent<UISprite>().alpha = 0.0f;
                    this._trainingWindow.transform.FindChild("UserInfo").FindChild("ExpValue").GetComponent<UILabel>().text = "" + exp_arr[0];
                    this._trainingWindow.transform.FindChild("UserInfo").FindChild("FameValue").GetComponent<UILabel>().text = "";
                }

                // Resets the counter to 0 rather than subtracting one second, so any time past the
                // second is dropped.
                this._countDeltaTime = 0.0f;
            }
        }
        
    }

    /// <summary>
    /// Rebuilds the user panel from the cached character data and the training fields. It handles
    /// three states: not training, training finished (collect) and training running (stop).
    /// </summary>
    public void InitUserInfo()
    {
        this._trainingWindow.transform.FindChild("UserInfo").FindChild("ProtectIcon").GetComponent<UISprite>().alpha = 0.0f;

        KIconTextureSprite hero_icon_sprite = this._trainingWindow.transform.FindChild("UserInfo").FindChild("Hero_Img").GetComponent<KIconTextureSprite>();
        hero_icon_sprite.Init(KGameDefine.InventoryType.HERO, ValvaVio_Caches.sCharData.mHeroID);

        UILabel user_level_label = this._trainingWindow.transform.FindChild("UserInfo").FindChild("UserLevel").GetComponent<UILabel>();
        // Shows mLevel + 1, so a stored mLevel of 0 appears as Lv1.
        user_level_label.text = KGameDefine.COLOR_SET_HINT_NAME + "Lv[-]" + (ValvaVio_Caches.sCharData.mLevel + 1);

        int nowTimestamp = XSGameUtil.sGetNowTimestamp();

        GameObject finish_button = this._trainingWindow.transform.FindChild("UserInfo").FindChild("ProtectButton").gameObject;
        PetCountDownScript time = this._trainingWindow.transform.FindChild("UserInfo").FindChild("Count_Down").GetComponent<PetCountDownScript>();

        // One handler serves both the collect and the stop label. HallFinishOnClick checks the
        // expiry time itself to decide which one applies.
        UIEventListener.Get(finish_button).onClick = this.HallFinishOnClick;

        // The time bar starts hidden. Only the running branch shows it again.
        this._trainingWindow.transform.FindChild("UserInfo").FindChild("TimeBar").GetComponent<UISprite>().alpha = 0.0f;

        // Not training: clears the countdown and the reward labels and hides the stop/collect
        // button.
        if (this._now_training_type == KGameDefine.TrainingType.NONE)
        {
            this._trainingWindow.transform.FindChild("UserInfo").FindChild("Count_Down").GetComponent<UILabel>().text = "";
            finish_button.SetActive(false);
            time.gameObject.SetActive(false);

            this._trainingWindow.transform.FindChild("UserInfo").FindChild("Exp").GetComponent<UILabel>().text = "";
            this._trainingWindow.transform.FindChild("UserInfo").FindChild("Fame").GetComponent<UISprite>().alpha = 0.0f;
            this._trainingWindow.transform.FindChild("UserInfo").FindChild("ExpValue").GetComponent<UILabel>().text = "";
            this._trainingWindow.transform.FindChild("UserInfo").FindChild("FameValue").GetComponent<UILabel>().text = "";
        }
        else
        {
            finish_button.SetActive(true);
            time.gameObject.SetActive(true);
            // Gives the countdown `_my_expire` as its target and this method as its callback.
            time.Reset(this._my_expire, this.InitUserInfo);

            int[] exp_arr = this.GetGainExp();

            // Expiry has passed: shows the finished text and the collect label, with the full
            // capped experience from GetGainExp.
            if (this._my_expire < nowTimestamp)
            {
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("Count_Down").GetComponent<UILabel>().text =
                    KMulLanguage.sGetText("S_TRAINING_FIN");
                finish_button.transform.FindChild("Label").GetComponent<UILabel>().text = "领取";
                finish_button.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_GET");


                this._trainingWindow.transform.FindChild("UserInfo").FindChild("Exp").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EXP_NAME") + ":";
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("Fame").GetComponent<UISprite>().alpha = 0.0f;
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("ExpValue").GetComponent<UILabel>().text = "" + exp_arr[0];
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("FameValue").GetComponent<UILabel>().text = "";
            }
            else
            {
                // Training is still running, so the time bar is made visible.
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("TimeBar").GetComponent<UISprite>().alpha = 1.0f;

                finish_button.transform.FindChild("Label").GetComponent<UILabel>().text = "中止";
                finish_button.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_STOP");
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("Exp").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EXP_NAME") + ":";
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("Fame").GetComponent<UISprite>().alpha = 0.0f;
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("ExpValue").GetComponent<UILabel>().text = "" + exp_arr[0];
                this._trainingWindow.transform.FindChild("UserInfo").FindChild("FameValue").GetComponent<UILabel>().text = "";
            }
        }

        // Tapping the hero background opens the attribute window.
        UIEventListener.Get(this._trainingWindow.transform.FindChild("UserInfo").FindChild("Hero_BG").gameObject).onClick = this.HeroBGOnClick;
        // Refreshes the panel so the label and alpha changes above are redrawn.
        this._trainingWindow.transform.FindChild("UserInfo").GetComponent<UIPanel>().Refresh();
    }

    /// <summary>
    /// Estimates training experience on the client. Returns an array of [experience, fame], with
    /// fame = experience / 20. All steps use integer division.
    /// </summary>
    private int[] GetGainExp()
    {
        int exp = 0;
        // Training length in seconds, the same conversion Update uses.
        int total_time = KGameData.sJsObjData_GameStaticValues["TRAINING_TRAINING_TIME"].toInt() * 60 * 60;
        int charLevel = ValvaVio_Caches.sCharData.mLevel;

        int nowTimestamp = XSGameUtil.sGetNowTimestamp();

        // Picks the minutes to count. If the scheduled span (expire - start) is shorter than the
        // full length, the whole scheduled span is used. Otherwise the elapsed time is used,
        // capped at the full length. Example: full length 28800 s and elapsed 7200 s give 120
        // minutes.
        if (this._my_expire - this._my_start < total_time)
        {
            exp = (this._my_expire - this._my_start) / 60;
        }
        else if (nowTimestamp - this._my_start > total_time)
        {
            exp = total_time / 60;
        }
        else
        {
            exp = (nowTimestamp - this._my_start) / 60;
        }

        // Scales by displayed level. Example: 120 minutes at mLevel 9 gives 120 * 10 = 1200.
        exp *= charLevel + 1;

        // Each room type has its own configured multiplier. NONE gets no multiplier.
        if (this._now_training_type == KGameDefine.TrainingType.PERSONAL)
        {
            exp *= KGameData.sJsObjData_GameStaticValues["TRAINING_NORMAL_INCRE"].toInt();
        }
        else if (this._now_training_type == KGameDefine.TrainingType.ROOM)
        {
            exp *= KGameData.sJsObjData_GameStaticValues["TRAINING_SPECIALEXP_NORMALINCRE"].toInt();
        }
        else if (this._now_training_type == KGameDefine.TrainingType.SPECIAL_ROOM)
        {
            exp *= KGameData.sJsObjData_GameStaticValues["TRAINING_SPECIALEXP_INCRE"].toInt();
        }

        // Example: 1200 with a multiplier of 2 gives 2400. Dividing by 5 gives 480 experience, and
        // fame is 480 / 20 = 24.
        exp /= 5;
        int fame = exp / 20;
        int[] re = new int[] { exp, fame };
        return re;
    }

    /// <summary>
    /// Opens the attribute window through the inherited manager.
    /// </summary>
    private void HeroBGOnClick(GameObject sender)
    {
        _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE);
    }

    /// <summary>
    /// Closes the training module by switching the window status to NONE.
    /// </summary>
    private void TrainingCloseBtnOnClick(GameObject sender)
    {
        _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
    }

    // get-char connect begin //
    public string GNID_GET_CHAR()
    {
		// Request body for GET_CHAR. It asks the server to include inventory data (`inven` = 1)
		// when the local cache is missing or flagged for reload, and sends 0 otherwise.
		SimpleJSON.JSONClass d = new SimpleJSON.JSONClass();
        if (Summer_Cache.inventoryData == null || Summer_Cache.inventoryData.mReloadFlag)
        {
            d["inven"].AsInt = 1;
        }
        else
        {
            d["inven"].AsInt = 0;
        }
        return d.ToJsonString();
    }

    /// <summary>
    /// Stores the training fields from the GET_CHAR reply, then switches the window status to
    /// TRAINING.
    /// </summary>
    public void NCDCallback_GET_CHAR(LitJson.JsonData jsonData)
    {
        this._now_training_type = (KGameDefine.TrainingType)jsonData["training_type"].toInt();
        this._my_start = jsonData["start_time"].toInt();
        this._my_expire = jsonData["expire_time"].toInt();
        this._my_rob_num = jsonData["rob_num"].toInt();

        // Rebuilds the inventory from this same reply only when a cache object exists and is
        // flagged for reload.
        if (Summer_Cache.inventoryData != null && Summer_Cache.inventoryData.mReloadFlag)
        {
            Summer_Cache.inventoryData.IniteInventoryData(jsonData);
        }

        _attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_TRAINING);
    }
    // get-char connect end //

    private void NCDCallback_Personal_train(LitJson.JsonData jsonData)
    {
        // Reply to the personal occupy request from PersonalOnClick. It stores the same fields as
        // NCDCallback_GET_CHAR, then redraws the user panel and the personal room in place instead
        // of switching windows.
        this._now_training_type = (KGameDefine.TrainingType)jsonData["training_type"].toInt();
        this._my_start = jsonData["start_time"].toInt();
        this._my_expire = jsonData["expire_time"].toInt();
        this._my_rob_num = jsonData["rob_num"].toInt();

        if (Summer_Cache.inventoryData != null && Summer_Cache.inventoryData.mReloadFlag)
        {
            Summer_Cache.inventoryData.IniteInventoryData(jsonData);
        }

        this.InitUserInfo();
        this.InitPersonalRoom();
    }

    public string GNID_Null()
    {
        // Request-body provider for actions that send no parameters. It returns null instead of a
        // JSON string.
        return null;
    }

    /// <summary>
    /// Builds the hall: redraws the user panel and rob count, removes any room rows, and shows the
    /// personal and special buttons with the hero icon on whichever mode is still running.
    /// </summary>
    private void InitHall()
    {
        this.InitUserInfo();
        UILabel rob_label = this._trainingWindow.transform.FindChild("UserInfo").FindChild("Rob_Num").GetComponent<UILabel>();
        rob_label.text = KMulLanguage.sGetText("S_TRAINING_ROB_NUM") + this._my_rob_num;

        // clear the room
        for (int i = 0; i < this._room_list.Count; i++)
        {
            // Unparents before Destroy because Unity destroys objects only at the end of the
            // frame. Unparenting keeps the dying row out of the grid that is repositioned below.
            GameObject element = (GameObject)this._room_list[i];
            element.transform.parent = null;
            GameObject.Destroy(element);
        }
        // Empties the list so the next rebuild does not touch destroyed objects.
        this._room_list.Clear();

        this._hall_btns.SetActive(true);

        int nowTimestamp = XSGameUtil.sGetNowTimestamp();

        this._hall_btns.transform.FindChild("PersonalText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_PERSONAL_TEXT");
        this._hall_btns.transform.FindChild("SpecialText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_SPECIAL_TEXT");


        GameObject personal = this._hall_btns.transform.FindChild("Personal").gameObject;
        GameObject special = this._hall_btns.transform.FindChild("Special").gameObject;
        KIconTextureSprite personal_hero_img = personal.transform.FindChild("Hero").FindChild("Hero_Img").GetComponent<KIconTextureSprite>();
        // Both hero images and backgrounds are cleared first, so at most one of them is turned on
        // below.
        personal_hero_img.Init(KGameDefine.InventoryType.NONE, 0);
        KIconTextureSprite special_hero_img = special.transform.FindChild("Hero").FindChild("Hero_Img").GetComponent<KIconTextureSprite>();
        special_hero_img.Init(KGameDefine.InventoryType.NONE, 0);
        UISprite personal_bg = personal.transform.FindChild("Hero").FindChild("BG").GetComponent<UISprite>();
        personal_bg.alpha = 0.0f;
        UISprite special_bg = special.transform.FindChild("Hero").FindChild("BG").GetComponent<UISprite>();
        special_bg.alpha = 0.0f;

        // The personal button shows the hero only while personal training has not expired. Both
        // ROOM and SPECIAL_ROOM light up the special button instead.
        if (this._now_training_type == KGameDefine.TrainingType.PERSONAL && this._my_expire > nowTimestamp)
        {
            personal_hero_img.Init(KGameDefine.InventoryType.HERO, ValvaVio_Caches.sCharData.mHeroID);
            personal_bg.alpha = 1.0f;
        }
        else if (this._now_training_type == KGameDefine.TrainingType.ROOM || this._now_training_type == KGameDefine.TrainingType.SPECIAL_ROOM)
        {
            if (this._my_expire > nowTimestamp)
            {
                special_hero_img.Init(KGameDefine.InventoryType.HERO, ValvaVio_Caches.sCharData.mHeroID);
                special_bg.alpha = 1.0f;
            }
        }

        UIEventListener.Get(personal).onClick = this.EnterNormalRoomOnClick;
        UIEventListener.Get(special).onClick = this.EnterSpecialRoomOnClick;
        // Resets the scroll position, then lays out the emptied grid.
        this._trainingWindow.transform.FindChild("RoomContent").GetComponent<UIDraggablePanel>().ResetPosition();

        this._trainingWindow.transform.FindChild("RoomContent").FindChild("Grids").GetComponent<UIGrid>().Reposition();

        // Found and labelled only once, then reused.
        if (this._back2hall_btn == null)
        {
            this._back2hall_btn = this._trainingWindow.transform.FindChild("BackToHallBtn").gameObject;

            this._back2hall_btn.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_RETURN");
        }
        // Hidden in the hall. InitRooms shows it again.
        this._back2hall_btn.SetActive(false);
    }

    /// <summary>
    /// The personal entry opens the single-seat view with no server call, using the cached training
    /// fields.
    /// </summary>
    private void EnterNormalRoomOnClick(GameObject sender)
    {
        this.InitPersonalRoom();
    }

    /// <summary>
    /// Occupies a personal seat. GAME_TRAINING_OCCUPY is sent without a room or seat, unlike
    /// TrainOnClick, and the reply goes to NCDCallback_Personal_train.
    /// </summary>
    private void PersonalOnClick(GameObject sender)
    {
        this._connectPanel.Connect(
            NetAction.GAME_TRAINING_OCCUPY,
            new GetNetActionData(this.GNID_Null),
            new NetConnectSuccesCallback(this.NCDCallback_Personal_train));
    }

    /// <summary>
    /// Builds the one-seat personal view. It shows the player's own seat if personal training is
    /// active, or an empty seat with the train button otherwise.
    /// </summary>
    private void InitPersonalRoom()
    {
        this._roomWindow.SetActive(true);

        this._roomWindow.transform.FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_TRAINING");

        this._roomWindow.transform.FindChild("SpotContent").GetComponent<UIDraggablePanel>().ResetPosition();
        // clear the room
        for (int i = 0; i < this._spot_list.Count; i++)
        {
            GameObject element = (GameObject)this._spot_list[i];
            element.transform.parent = null;
            GameObject.Destroy(element);
        }
        this._spot_list.Clear();

        int nowTimestamp = XSGameUtil.sGetNowTimestamp();

        GameObject op_spot = (GameObject)GameObject.Instantiate(this._cSpotObj);
        // Named "MySpot", not "SpotN", so the seat handlers that parse a number from "Spot" are
        // never attached to this row.
        op_spot.name = "MySpot";
        op_spot.transform.parent = this._roomWindow.transform.FindChild("SpotContent").FindChild("Grids");
        op_spot.transform.localScale = Vector3.one;
        // Placed at z = -10 like the other cloned rows. The grid then sets the row's final
        // position in its parent.
        op_spot.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
        op_spot.SetActive(true);

        op_spot.transform.FindChild("Spec_Img").gameObject.SetActive(false);
        KIconTextureSprite hero_icon_sprite = op_spot.transform.FindChild("Hero_Img").GetComponent<KIconTextureSprite>();
        GameObject trainButton = op_spot.transform.FindChild("TrainButton").gameObject;
        // Only PERSONAL training counts here. A player training in a room sees this seat as empty.
        if (this._now_training_type == KGameDefine.TrainingType.PERSONAL)
        {
            hero_icon_sprite.Init(KGameDefine.InventoryType.HERO, ValvaVio_Caches.sCharData.mHeroID);
            op_spot.transform.FindChild("Name").GetComponent<UILabel>().text = ValvaVio_Caches.sKCharInfo.mNickName + "\n" +
                KGameDefine.COLOR_SET_HINT_NAME + "Lv[-]" + (ValvaVio_Caches.sCharData.mLevel + 1);

            PetCountDownScript time = op_spot.transform.FindChild("CountTime").GetComponent<PetCountDownScript>();
            // The countdown targets `_my_expire` and gets this method as its callback.
            time.Reset(this._my_expire, this.InitPersonalRoom);

            op_spot.transform.FindChild("Protect_Img").gameObject.SetActive(false);
            op_spot.transform.FindChild("ProtectBG").gameObject.SetActive(false);

            // Still running: shows the stop label. Otherwise the text changes to collect and
            // finished, and the countdown bar is hidden.
            if (this._my_expire > nowTimestamp)
            {
				trainButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_STOP");
                trainButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "109";
            }
            else
            {
				trainButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_GET");

                op_spot.transform.FindChild("CountTime").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_FIN");
                op_spot.transform.FindChild("CDBar").gameObject.SetActive(false);
            }
            // Shares the hall's finish handler, which asks for confirmation only while training is
            // still running.
            UIEventListener.Get(trainButton).onClick = this.HallFinishOnClick;
        }
        else
        {
            // Empty seat: no name or hero, and the train button starts personal training through
            // PersonalOnClick.
            op_spot.transform.FindChild("Name").GetComponent<UILabel>().text = "";
            hero_icon_sprite.gameObject.SetActive(false);

			trainButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_DO");
            trainButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "113";
            UIEventListener.Get(trainButton).onClick = this.PersonalOnClick;
            op_spot.transform.FindChild("CDBar").gameObject.SetActive(false);
        }

        // Tracked so the next rebuild destroys it.
        this._spot_list.Add(op_spot);

        this._roomWindow.transform.FindChild("SpotContent").FindChild("Grids").GetComponent<UIGrid>().Reposition();

        // The close button goes back to the hall, and its caption is set to the return text.
        UIEventListener.Get(this._roomWindow.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject).onClick = this.SpotsCloseBtnOnClick;
        this._roomWindow.transform.FindChild("BGPanel").FindChild("CloseButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_RETURN");

        // Lets the player jump to whichever seat they currently hold.
        UIEventListener.Get(this._roomWindow.transform.FindChild("MyRoomButton").gameObject).onClick = this.MyRoomBtnOnClick;
        this._roomWindow.transform.FindChild("MyRoomButton").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_MYROOM");
        this._roomWindow.GetComponent<UIPanel>().Refresh();
    }

    /// <summary>
    /// Rebuilds the hall, which also removes the room rows.
    /// </summary>
    private void Back2HallOnClick(GameObject sender)
    {
        this.InitHall();
    }
    // ---------- special room ------------------
    private void EnterSpecialRoomOnClick(GameObject sender)
    {
        // Fetches the whole room table. No parameters are sent, and the reply goes to
        // NCDCallback_GET_ROOM.
        this._connectPanel.Connect(
            NetAction.GAME_TRAINING_GET_ROOM,
            new GetNetActionData(this.GNID_Null),
            new NetConnectSuccesCallback(this.NCDCallback_GET_ROOM));
    }

    /// <summary>
    /// Replaces the seat table with a new array of rooms × seats, then fills it from `room_info`.
    /// Example: 4 rooms with 5 seats each give 20 entries, and `spot_id` 7 goes to index 6, which
    /// is room 1, seat 1. Each `spot_id` must lie between 1 and that total.
    /// </summary>
    public void NCDCallback_GET_ROOM(LitJson.JsonData jsonData)
    {
        int room_info_spot_num = jsonData["room_info"].Count;
        int total_spot_num = this.getRoomNum() * KGameData.sJsObjData_GameStaticValues["TRAINING_ROOM_SEATNUM"].toInt();
        // The new array drops seats from any earlier reply that this reply does not list.
        this._room_info_arr = null;
        this._room_info_arr = new SpotInfo[total_spot_num];
        for (int i = 0; i < room_info_spot_num; i++)
        {
            SpotInfo spot_info = new SpotInfo(jsonData, i);
            this._room_info_arr[jsonData["room_info"][i]["spot_id"].toInt() - 1] = spot_info;
        }

        // Draws the room list from the freshly filled table.
        this.InitRooms();
    }

    /// <summary>
    /// Replaces the hall buttons with one row per available room. Each row shows how many seats are
    /// in use and the hero icon on the player's own room.
    /// </summary>
    private void InitRooms()
    {
        this._hall_btns.SetActive(false);
        this._trainingWindow.transform.FindChild("RoomContent").GetComponent<UIDraggablePanel>().ResetPosition();
        // clear the room
        for (int i = 0; i < this._room_list.Count; i++)
        {
            GameObject element = (GameObject)this._room_list[i];
            element.transform.parent = null;
            GameObject.Destroy(element);
        }
        this._room_list.Clear();

        // The room count depends on the current level, and the own-room lookup scans the table
        // filled by NCDCallback_GET_ROOM.
        int roomNum = this.getRoomNum();
        int myRoomID = this.myRoomID();
        for (int j = 0; j < roomNum; j++)
        {
            GameObject room = (GameObject)GameObject.Instantiate(this._cRoomObj);
            // The name carries the zero-based index that RoomOnClick parses back out. "Room2" is
            // the third room.
            room.name = "Room" + j;
            room.transform.parent = this._trainingWindow.transform.FindChild("RoomContent").FindChild("Grids");
            room.transform.localScale = Vector3.one;
            room.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
            room.SetActive(true);

            UIEventListener.Get(room).onClick = this.RoomOnClick;

            UILabel room_label = room.transform.FindChild("Label").GetComponent<UILabel>();

            // Counts only seats whose expiry is still in the future.
            int nowTrainingNum = this.getRoomNowTrainingNum(j);
            room_label.text = KMulLanguage.sGetText("S_TRAINING_SP") + (j + 1) + "(" + nowTrainingNum + "/" +
                              KGameData.sJsObjData_GameStaticValues["TRAINING_ROOM_SEATNUM"].toInt() + ")";
            
            // myRoomID returns -1 when the player holds no seat, so then no row shows the hero.
            if (j == myRoomID)
            {
                KIconTextureSprite hero_icon_sprite = room.transform.FindChild("Hero").FindChild("Hero_Img").GetComponent<KIconTextureSprite>();
                hero_icon_sprite.Init(KGameDefine.InventoryType.HERO, ValvaVio_Caches.sCharData.mHeroID);
            }
            else
            {
                room.transform.FindChild("Hero").gameObject.SetActive(false);
            }
            this._room_list.Add(room);
        }

        this._trainingWindow.transform.FindChild("RoomContent").FindChild("Grids").GetComponent<UIGrid>().Reposition();


        // Shown only in the room list, where it leads back to the hall.
        this._back2hall_btn.SetActive(true);
        UIEventListener.Get(this._back2hall_btn).onClick = this.Back2HallOnClick;
    }

    /// <summary>
    /// Finds the player's seat in the flat table and turns its index into a room index. Example:
    /// with 5 seats per room, index 12 gives room 2. Returns -1 when there is no table or no seat
    /// with the player's `char_uid`.
    /// </summary>
    private int myRoomID()
    {
        if (this._room_info_arr == null)
        {
            return -1;
        }
        for (int i = 0; i < this._room_info_arr.Length; i++)
        {
            SpotInfo spot_info = this._room_info_arr[i];
            if (spot_info != null && spot_info.char_uid == ValvaVio_Caches.sLoginCharInfo.char_uid)
            {
                return i / KGameData.sJsObjData_GameStaticValues["TRAINING_ROOM_SEATNUM"].toInt();
            }
        }
        return -1;
    }
    /// <summary>
    /// Maps the zero-based level to a configured room count in steps of ten. mLevel 99 and above
    /// uses the "100" key, 89–98 the "90" key, and anything below 29 the "20" key.
    /// </summary>
    private int getRoomNum()
    {
        int re;
        int charLevel = ValvaVio_Caches.sCharData.mLevel;
        if (charLevel >= 99)
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_100_ROOMNUM"].toInt();
        }
        else if (charLevel >= 89)
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_90_ROOMNUM"].toInt();
        }
        else if (charLevel >= 79)
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_80_ROOMNUM"].toInt();
        }
        else if (charLevel >= 69)
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_70_ROOMNUM"].toInt();
        }
        else if (charLevel >= 59)
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_60_ROOMNUM"].toInt();
        }
        else if (charLevel >= 49)
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_50_ROOMNUM"].toInt();
        }
        else if (charLevel >= 39)
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_40_ROOMNUM"].toInt();
        }
        else if (charLevel >= 29)
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_30_ROOMNUM"].toInt();
        }
        else
        {
            re = KGameData.sJsObjData_GameStaticValues["TRAINING_20_ROOMNUM"].toInt();
        }
        return re;
    }

    /// <summary>
    /// Counts the unexpired seats in one room by walking indices room_id*SPOT_NUM up to the room's
    /// end. Example: room 1 with 5 seats checks indices 5 to 9.
    /// </summary>
    private int getRoomNowTrainingNum(int room_id)
    {
        int SPOT_NUM = KGameData.sJsObjData_GameStaticValues["TRAINING_ROOM_SEATNUM"].toInt();
        int re = 0;

        int nowTimestamp = XSGameUtil.sGetNowTimestamp();

        // The loop also stops at the array length. This needs `_room_info_arr` to be filled, which
        // NCDCallback_GET_ROOM does before InitRooms calls this.
        for (int i = room_id * SPOT_NUM; i < this._room_info_arr.Length; i++)
        {
            // Stops at the next room's first index, so seats of later rooms are never counted.
            if (i >= ((room_id + 1) * SPOT_NUM))
            {
                break;
            }
            SpotInfo spot_info = this._room_info_arr[i];
            if (spot_info == null)
            {
                continue;
            }
            // Expired seats are skipped, even though their entries remain in the table.
            if (spot_info.expire_time > nowTimestamp)
            {
                re++;
            }
        }

        return re;
    }

    private void RoomOnClick(GameObject sender)
    {
        // Parses the index from a name such as "Room3", giving 3. The row must keep the name
        // InitRooms gave it.
        this._now_room_id = int.Parse(sender.name.Substring("Room".Length));
        this.ConnectEnterRoom();
    }

    private void ConnectEnterRoom()
    {
        // Uses the same GET_ROOM action as the room list, but GNID_Enter_Room adds a `room_id`,
        // and the reply goes to NCDCallback_Enter_Room.
        this._connectPanel.Connect(
            NetAction.GAME_TRAINING_GET_ROOM,
            new GetNetActionData(this.GNID_Enter_Room),
            new NetConnectSuccesCallback(this.NCDCallback_Enter_Room));
    }

    /// <summary>
    /// Shared handler for entering a room, taking a seat and using a protect item. It refreshes the
    /// training fields when present, merges the seats into the table, then redraws the seats.
    /// </summary>
    public void NCDCallback_Enter_Room(LitJson.JsonData jsonData)
    {

        // Training fields come only in some replies. `rob_num` is never read here, so
        // `_my_rob_num` keeps its earlier value.
        if (jsonData.Contains("training_type"))
        {
            this._now_training_type = (KGameDefine.TrainingType)jsonData["training_type"].toInt();
            this._my_start = jsonData["start_time"].toInt();
            this._my_expire = jsonData["expire_time"].toInt();
            this.InitUserInfo();
        }

        int room_info_spot_num = jsonData["room_info"].Count;
        // Writes over individual entries rather than reallocating, so seats missing from this
        // reply keep their earlier data. The table must already exist from NCDCallback_GET_ROOM.
        for (int i = 0; i < room_info_spot_num; i++)
        {
            SpotInfo spot_info = new SpotInfo(jsonData, i);
            this._room_info_arr[jsonData["room_info"][i]["spot_id"].toInt() - 1] = spot_info;
        }

        this.InitSpots();
    }

    public string GNID_Enter_Room()
    {
		SimpleJSON.JSONClass d = new SimpleJSON.JSONClass();
        d["room_id"].AsInt = this._now_room_id;

        return d.ToJsonString();
    }

    /// <summary>
    /// Builds one row per seat in the current room. Each row shows its occupant, countdown and
    /// protection, and the button to stop, rob or train depending on who holds the seat.
    /// </summary>
    private void InitSpots()
    {
        this._roomWindow.SetActive(true);

        this._roomWindow.transform.FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_TRAINING");

        this._roomWindow.transform.FindChild("SpotContent").GetComponent<UIDraggablePanel>().ResetPosition();
        // clear the room
        for (int i = 0; i < this._spot_list.Count; i++)
        {
            GameObject element = (GameObject)this._spot_list[i];
            element.transform.parent = null;
            GameObject.Destroy(element);
        }
        this._spot_list.Clear();

        int nowTimestamp = XSGameUtil.sGetNowTimestamp();

        int SPOT_NUM = KGameData.sJsObjData_GameStaticValues["TRAINING_ROOM_SEATNUM"].toInt();
        // Seat count comes from the same setting that sizes the flat table.
        for (int i = 0; i < SPOT_NUM; i++)
        {
            GameObject spot = (GameObject)GameObject.Instantiate(this._cSpotObj);
            spot.name = "Spot" + i;
            spot.transform.parent = this._roomWindow.transform.FindChild("SpotContent").FindChild("Grids");
            spot.transform.localScale = Vector3.one;
            spot.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
            spot.SetActive(true);

            // Only the first two seats keep the Spec_Img marker.
            if (i >= 2)
            {
                spot.transform.FindChild("Spec_Img").gameObject.SetActive(false);
            }

            KIconTextureSprite hero_icon_sprite = spot.transform.FindChild("Hero_Img").GetComponent<KIconTextureSprite>();

            // Flat table index. Example: room 2, seat 3, with 5 seats per room gives 2*5+3 = 13.
            int spot_id = this._now_room_id * SPOT_NUM + i;
            SpotInfo spot_info = this._room_info_arr[spot_id];
            // A seat whose expiry has passed is drawn as empty, the same as a null entry.
            if (spot_info != null && spot_info.expire_time > nowTimestamp)
            {
                hero_icon_sprite.Init(KGameDefine.InventoryType.HERO, spot_info.hero_id);
                spot.transform.FindChild("Name").GetComponent<UILabel>().text = spot_info.player_name + "\n" +
                    KGameDefine.COLOR_SET_HINT_NAME + "Lv[-]" + (spot_info.player_level + 1);
                PetCountDownScript time = spot.transform.FindChild("CountTime").GetComponent<PetCountDownScript>();
                // The countdown gets the seat's expiry as its target and InitRooms as its
                // callback.
                time.Reset(spot_info.expire_time, this.InitRooms);

                // The protection icons stay visible until `protect_time` has passed.
                if (nowTimestamp > spot_info.protect_time)
                {
                    spot.transform.FindChild("Protect_Img").gameObject.SetActive(false);
                    spot.transform.FindChild("ProtectBG").gameObject.SetActive(false);
                }

                GameObject trainButton = spot.transform.FindChild("TrainButton").gameObject;
                // A seat matching the logged-in `char_uid` gets the stop button. Every other
                // occupied seat gets the rob button.
                if (spot_info.char_uid == ValvaVio_Caches.sLoginCharInfo.char_uid)
                {
                    // I do the training
                    trainButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_STOP");
                    trainButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "109";
                    UIEventListener.Get(trainButton).onClick = this.FinishOnClick;
                }
                else
                {
                    trainButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_ROB");
                    trainButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "109";
                    UIEventListener.Get(trainButton).onClick = this.BattleOnClick;
                }
            }
            else
            {
                spot.transform.FindChild("Name").GetComponent<UILabel>().text = "";
                hero_icon_sprite.gameObject.SetActive(false);

				// Empty seat: its button sends an occupy request for this seat through
				// TrainOnClick.
				GameObject trainButton = spot.transform.FindChild("TrainButton").gameObject;
				trainButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_DO");
				trainButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "113";
				UIEventListener.Get(trainButton).onClick = this.TrainOnClick;

                spot.transform.FindChild("CDBar").gameObject.SetActive(false);
            }

            // Tracked so the next rebuild destroys it.
            this._spot_list.Add(spot);
        }

        // Lays out the new rows, then points the close button back to the hall.
        this._roomWindow.transform.FindChild("SpotContent").FindChild("Grids").GetComponent<UIGrid>().Reposition();

        UIEventListener.Get(this._roomWindow.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject).onClick = this.SpotsCloseBtnOnClick;
        this._roomWindow.transform.FindChild("BGPanel").FindChild("CloseButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_RETURN");

        UIEventListener.Get(this._roomWindow.transform.FindChild("MyRoomButton").gameObject).onClick = this.MyRoomBtnOnClick;
        this._roomWindow.transform.FindChild("MyRoomButton").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_MYROOM");
        this._roomWindow.GetComponent<UIPanel>().Refresh();
    }

    /// <summary>
    /// Jumps to the player's current seat. Expired or NONE training shows the rest message.
    /// Personal training opens the personal view. Room training looks up the room in the cached
    /// table.
    /// </summary>
    private void MyRoomBtnOnClick(GameObject sender)
    {
        int nowTimestamp = XSGameUtil.sGetNowTimestamp();
        // The expiry is checked first, so a finished training never opens a room.
        if (this._my_expire < nowTimestamp)
        {
            this._connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TRAINING_REST"));
        }
        else if (this._now_training_type == KGameDefine.TrainingType.PERSONAL)
        {
            this.InitPersonalRoom();
        }
        else if (this._now_training_type == KGameDefine.TrainingType.NONE)
        {
            this._connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TRAINING_REST"));
        }
        else
        {
            // Relies on the last fetched table. It returns -1, which shows the rest message, when
            // the player's seat is not in that table.
            int myroomid = this.myRoomID();
            if (myroomid >= 0)
            {
                this._now_room_id = myroomid;
                this._connectPanel.Connect(NetAction.GAME_TRAINING_GET_ROOM, new GetNetActionData(this.GNID_Enter_Room), new NetConnectSuccesCallback(this.NCDCallback_Enter_Room));
            }
            else
            {
                this._connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TRAINING_REST"));
            }
        }
    }

    private void BattleOnClick(GameObject sender)
    {
        // The button's parent is the seat row, so its name gives the seat number, for example 2
        // from "Spot2".
        this._now_spot_id = int.Parse(sender.transform.parent.name.Substring("Spot".Length));

        int spot_num = KGameData.sJsObjData_GameStaticValues["TRAINING_ROOM_SEATNUM"].toInt();
        int spot_id = this._now_room_id * spot_num + this._now_spot_id;
        // The rob limit applies only to a seat held by another player. The entry is not null here
        // because InitSpots attaches this handler only to occupied seats.
        if (this._room_info_arr[spot_id].char_uid > 0 && this._room_info_arr[spot_id].char_uid != ValvaVio_Caches.sLoginCharInfo.char_uid
            && this._my_rob_num <= 0)
        {
            _connectPanel.messageDialog.ShowLackGold(KMulLanguage.sGetText("S_TRAINING_LACK"));
            return;
        }
        // Starts the battle with the flat seat index, not the in-room seat number.
        SKBattleDataManager.StartTrainingBattle(_connectPanel, spot_id);
    }

    public void TrainOnClick(GameObject sender)
    {
        // Stores the seat number from the row name so GNID_Train can send it with `_now_room_id`.
        this._now_spot_id = int.Parse(sender.transform.parent.name.Substring("Spot".Length));
        // The reply redraws the room through NCDCallback_Enter_Room. ConnectEnterRoom, which
        // requests the room again, is passed as a further callback.
        this._connectPanel.Connect(
            NetAction.GAME_TRAINING_OCCUPY,
            new GetNetActionData(this.GNID_Train),
            new NetConnectSuccesCallback(this.NCDCallback_Enter_Room),
            new CommCallback(this.ConnectEnterRoom));
    }

    public void SpotsCloseBtnOnClick(GameObject sender)
    {
        // Hides the seat window and returns to the hall, which also clears the room rows.
        this._roomWindow.SetActive(false);
        this.InitHall();
    }

    public string GNID_Train()
    {
        // Occupy request body naming both the room and the seat within it.
        SimpleJSON.JSONClass d = new SimpleJSON.JSONClass();
        d["room_id"].AsInt = this._now_room_id;
        d["spot_id"].AsInt = this._now_spot_id;

        return d.ToJsonString();
    }

    /// <summary>
    /// Opens the protection picker. It wires the high and low item buttons, shows the owned count
    /// of items 16 and 15, and redraws the user panel.
    /// </summary>
    private void ProtectOnClick(GameObject sender)
    {
        this._protectSelect.SetActive(true);

        GameObject close = this._protectSelect.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject;
        UIEventListener.Get(close).onClick = this.ProtectSelectCloseOnClick;

        GameObject high = this._protectSelect.transform.FindChild("High").gameObject;
        UIEventListener.Get(high).onClick = this.HighItemUseOnClick;
        KIconTextureSprite high_icon = high.transform.FindChild("HighItem").GetComponent<KIconTextureSprite>();
        // Item 16 matches the one NCDCallback_High_Protect removes from the local inventory.
        high_icon.Init(KGameDefine.InventoryType.ITEM, 16);

        UILabel high_num_label = this._protectSelect.transform.FindChild("HighNum").GetComponent<UILabel>();
        high_num_label.text = Summer_Cache.inventoryData.GetItemNum(16) + "";

        this._protectSelect.transform.FindChild("Title").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_PROTECT_TITLE");
        this._protectSelect.transform.FindChild("HighName").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_PROTECT1");
        this._protectSelect.transform.FindChild("LowName").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRAINING_PROTECT2");

        GameObject low = this._protectSelect.transform.FindChild("Low").gameObject;
        UIEventListener.Get(low).onClick = this.LowItemUseOnClick;
        KIconTextureSprite low_icon = low.transform.FindChild("LowItem").GetComponent<KIconTextureSprite>();
        // Item 15 matches the one NCDCallback_Low_Protect removes.
        low_icon.Init(KGameDefine.InventoryType.ITEM, 15);

        UILabel low_num_label = this._protectSelect.transform.FindChild("LowNum").GetComponent<UILabel>();
        low_num_label.text = Summer_Cache.inventoryData.GetItemNum(15) + "";

        this.InitUserInfo();
    }

    private void HighItemUseOnClick(GameObject sender)
    {
        // Requests protection with the high item. On success the picker closes and the room
        // redraws. ConnectEnterRoom is passed as a further callback.
        this._connectPanel.Connect(NetAction.GAME_TRAINING_PROTECT,
            new GetNetActionData(this.GNID_Protect_High),
            new NetConnectSuccesCallback(this.NCDCallback_High_Protect),
            new CommCallback(this.ConnectEnterRoom));
    }

    private void LowItemUseOnClick(GameObject sender)
    {
        // Same as the high button, but for the low item.
        this._connectPanel.Connect(NetAction.GAME_TRAINING_PROTECT,
            new GetNetActionData(this.GNID_Protect_Low),
            new NetConnectSuccesCallback(this.NCDCallback_Low_Protect),
            new CommCallback(this.ConnectEnterRoom));
    }

    private string GNID_Protect_High()
    {
		SimpleJSON.JSONClass jsonData = new SimpleJSON.JSONClass();
        // `item` = 1 selects the high item. GNID_Protect_Low sends 0.
        jsonData["item"].AsInt = 1;

        return jsonData.ToJsonString();
    }

    private string GNID_Protect_Low()
    {
		SimpleJSON.JSONClass jsonData = new SimpleJSON.JSONClass();
        jsonData["item"].AsInt = 0;

        return jsonData.ToJsonString();
    }

    private void NCDCallback_High_Protect(LitJson.JsonData jsonData)
    {
        // Lowers the cached item count by one to match the item just used, closes the picker, and
        // redraws the room from the reply.
        Summer_Cache.inventoryData.ReduceItem(16, 1);
        this._protectSelect.SetActive(false);
        this.NCDCallback_Enter_Room(jsonData);
    }

    private void NCDCallback_Low_Protect(LitJson.JsonData jsonData)
    {
        // Same as the high callback, for item 15.
        Summer_Cache.inventoryData.ReduceItem(15, 1);
        this._protectSelect.SetActive(false);
        this.NCDCallback_Enter_Room(jsonData);
    }

    private void ProtectSelectCloseOnClick(GameObject sender)
    {
        // Closes the picker without sending anything.
        this._protectSelect.SetActive(false);
    }

    private void FinishOnClick(GameObject sender)
    {
        // Asks for confirmation before stopping a room training, through the pay-confirm panel
        // keyed by TRAINING_FINISH.
        this._connectPanel.GetPayConfirmPanel().OpenOnce(
            Local_Persist_Key.TRAINING_FINISH,
            "确定中止吗?", new CommCallback(this.FinishTraining));
    }

    private void FinishTraining()
    {
        // Sends the finish request with the current `room_id` and closes the confirm panel right
        // after sending, before any reply arrives.
        this._connectPanel.Connect(
            NetAction.GAME_TRAINING_FINISH,
            new GetNetActionData(this.GNID_Enter_Room),
            new NetConnectSuccesCallback(this.NCDCallback_Finish));
        this._connectPanel.GetPayConfirmPanel().Close();
    }
    private void HallFinishOnClick(GameObject sender)
    {
        // An expired training is collected straight away. A running one first goes through the
        // same confirmation as in the room.
        int nowtimestamp = XSGameUtil.sGetNowTimestamp();
        if(this._my_expire < nowtimestamp)
        {
            this.FinishHallTraining();
        }else{
            this._connectPanel.GetPayConfirmPanel().OpenOnce(
                Local_Persist_Key.TRAINING_FINISH,
                "确定中止吗?", new CommCallback(this.FinishHallTraining));
        }
    }

    private void FinishHallTraining()
    {
        // The finish request is sent with no parameters here, unlike FinishTraining, which sends
        // the room index.
        this._connectPanel.Connect(
            NetAction.GAME_TRAINING_FINISH,
            new GetNetActionData(this.GNID_Null),
            new NetConnectSuccesCallback(this.NCDCallback_Finish));
        this._connectPanel.GetPayConfirmPanel().Close();
    }

    /// <summary>
    /// Stores the new training state, returns to the hall, shows the gained experience, and updates
    /// the character data and the module hint from the same reply.
    /// </summary>
    public void NCDCallback_Finish(LitJson.JsonData jsonData)
    {
        this._now_training_type = (KGameDefine.TrainingType)jsonData["training_type"].toInt();
        this._my_start = jsonData["start_time"].toInt();
        this._my_expire = jsonData["expire_time"].toInt();
        // `rob_num` is optional in this reply. When it is absent, the previous count is kept.
        if (jsonData.Contains("rob_num"))
        {
            this._my_rob_num = jsonData["rob_num"].toInt();
        }

        int exp = jsonData["gain_exp"].toInt();
        this._roomWindow.SetActive(false);
        // Closing the seat window and rebuilding the hall removes all room and seat rows.
        this.InitHall();

        // Kept until ExpGainOKOnClick, so the level-up frame appears only after the experience
        // dialog is dismissed.
        this._levelup_info = jsonData["skill_update"];

        int fame = 0;
        if (jsonData.Contains("gain_fame"))
        {
            fame = jsonData["gain_fame"].toInt();
        }
        // The dialog shows the server's `gain_exp`, not GetGainExp's estimate, and calls
        // ExpGainOKOnClick when dismissed.
        this._connectPanel.messageDialog.Show("本次修炼获得" + exp + "点" + KGameDefine.COLOR_SET_HINT_NAME + "经验[-]", this.ExpGainOKOnClick);

        // Reloads the cached character from the finish reply, then asks the main scene to update
        // its module number hints.
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
    }

    private void ExpGainOKOnClick()
    {

        // Passes the saved `skill_update` data to the shared level-up frame.
        LevelUpFrameScript _levelup_frame = this._connectPanel.mLevelupFrame;
        _levelup_frame.SetMessageList(this._levelup_info);
    }
}
