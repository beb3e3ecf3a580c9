/*
 * Runs a Unity/NGUI window where the player picks a hero or pet from the inventory and converts it
 * into a chosen target of the same rarity, paying a cost that rises with each conversion. The left
 * panel lists the level-0 heroes or pets, the right panel shows the selected item, its target and
 * the cost, and a pop-up window lists the possible targets for that rarity. State is shared
 * through `_now_selected_slot` and `_now_target_id`, which use -99 to mean "nothing chosen". A
 * conversion is one request, either sent once or repeated by the auto connector until the result
 * matches the target or money runs out. `InitModule` must run before `InitTranslate` or any click
 * handler, because it resolves the child objects they use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using SimpleJSON;

/// <summary>
/// Works on one window object, `_translateWindow`. Every panel rebuild finds its widgets by child
/// name on each call.
/// </summary>
public class TranslateScript : ModuleWindowBase
{
	/// <summary>
	/// Chooses which inventory type the left panel lists. It also chooses which branch of the right
	/// panel and the select window can be reached.
	/// </summary>
	public enum LeftType
	{
		HERO,
		PET,
	}

	public GameObject _translateWindow;

	private LeftType _leftType = LeftType.PET;
	/// <summary>
	/// Inventory slot of the item picked in the left panel, or -99 when none is picked.
	/// </summary>
	private int _now_selected_slot = -99;
	/// <summary>
	/// Id of the confirmed conversion target, or -99 when none is confirmed. Checks such as `&gt;=
	/// 0` rely on that negative sentinel.
	/// </summary>
	private int _now_target_id = -99;
	/// <summary>
	/// Target highlighted in the select window but not yet confirmed. `ConfirmOnClick` copies it
	/// into `_now_target_id`.
	/// </summary>
	private int _target_cursor = -99;
	/// <summary>
	/// Records which select-window entry matches the player's lead hero id, or -1 when no entry
	/// does.
	/// </summary>
	private int newbie_hero_target_id = -1;
	/// <summary>
	/// Records the position (page * 9 + cell) of the first rarity-0 hero on the first page that is
	/// not the lead hero, or -1 when there is none.
	/// </summary>
	private int newbie_weapon_index = -1;
	/// <summary>
	/// Rebuilt on every hero-mode `InitLeftPanel` call. `_pet_list` is rebuilt only when inventory
	/// data is loaded or updated.
	/// </summary>
	private List<InventoryBase> _hero_list;
	private List<InventoryBase> _pet_list;

	/// <summary>
	/// Prefab of one 9-cell page, used only for the hero list.
	/// </summary>
	private UnityEngine.Object _cObj;
	/// <summary>
	/// Hidden template that is cloned for both the target entries and the pet list cells.
	/// </summary>
	private GameObject _cTargetObj;
	/// <summary>
	/// Objects created for the left panel. They are destroyed and cleared at the start of each
	/// `InitLeftPanel`.
	/// </summary>
	private ArrayList _select_grids;

	private SKHeroObjBase _hero;
	private SKPetObjBase _pet;
	private SKPetObjBase _target_pet;

	/// <summary>
	/// Entries created for the select window. Their order matches the convert-id table, and click
	/// handling depends on that.
	/// </summary>
	private ArrayList _target_list;

	private GameObject _selectButtonBg;

	private GameObject _targetSelectWindow;

	/// <summary>
	/// True while auto conversion runs. Most handlers return early while it is set, so the
	/// selection stays fixed during the loop.
	/// </summary>
	private bool autoButtonPressed = false;

	private AutoConnectScript _auto_conn;

	private SKFXParticle _translate_effect;

	public GameObject PetNotice;

	private void Awake(){
		// Shows the notice from the start, matching the default `PET` left type.
		PetNotice.gameObject.SetActive(true);
	}

	public override void InitModule(AttributeManager attributeManager, KConnectPanel connectPanel, KCharInfoPanelManager charInfoPanelManager)
	{
		// Resolves and caches the prefab and child objects once. Later methods use `_cTargetObj`,
		// `_targetSelectWindow`, `_selectButtonBg` and `_auto_conn` without checking them.
		base.InitModule(attributeManager, connectPanel, charInfoPanelManager);
		_hero_list = new List<InventoryBase>();
		_pet_list = new List<InventoryBase>();

		_target_list = new ArrayList();
		_select_grids = new ArrayList();
		_cObj = Resources.Load("Summer/HeroGrids");
		_cTargetObj = _translateWindow.transform.FindChild("Target").gameObject;
		// The template itself stays hidden. Clones are activated one by one after `Instantiate`.
		_cTargetObj.SetActive(false);

		_targetSelectWindow = _translateWindow.transform.FindChild("TargetSelect").gameObject;
		_selectButtonBg = _translateWindow.transform.FindChild("RightContent").FindChild("AutoTarget").FindChild("Unknown").gameObject;
		_auto_conn = _translateWindow.transform.FindChild("RightContent").GetComponent<AutoConnectScript>();
	}

	/// <summary>
	/// Opens the window and resets it to a blank state. No item or target is chosen, auto mode is
	/// off, and no model is shown.
	/// </summary>
	public void InitTranslate()
	{
		_translateWindow.SetActive(true);
		_targetSelectWindow.SetActive(false);
		UIEventListener.Get(_translateWindow.transform.FindChild("BG").FindChild("ChangeButton").gameObject).onClick = HeroPetBtnOnClick;

		_translateWindow.transform.FindChild("BG").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRANS");

		// The left panel is rebuilt before the selection is reset. This does not matter here,
		// because `InitLeftPanel` does not read the selection fields.
		InitLeftPanel();
		_now_selected_slot = -99;
		_now_target_id = -99;
		this.autoButtonPressed = false;

		// Releases any models left from a previous visit so that `InitRightContent` starts from an
		// empty stage.
		if(_hero != null){
			this._hero.Release();
			this._hero = null;
		}
		if(_pet != null){
			this._pet.Release();
			this._pet = null;
		}
		if(_target_pet != null){
			this._target_pet.Release();
			this._target_pet = null;
		}

		// The effect component is looked up only once and reused on later visits.
		if(_translate_effect == null){
			this._translate_effect = _translateWindow.transform.FindChild("zhuanhuan").GetComponent<SKFXParticle>();
		}
		_translate_effect.Stop();
		InitRightContent();

		UIEventListener.Get(_translateWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject).onClick = CloseBtnOnClick;
		_translateWindow.transform.FindChild("RightContent").FindChild("AutoRefreshButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_AUTO_TRANS");
	}

	/// <summary>
	/// Redraws the right panel from `_now_selected_slot` and `_now_target_id`. There is one branch
	/// each for a hero, a pet and no item, so any model of another kind is released or hidden
	/// first. It also binds the panel buttons again, so it must run at least once before those
	/// buttons respond.
	/// </summary>
	private void InitRightContent()
	{
		UILabel nameLabel = _translateWindow.transform.FindChild("RightContent").FindChild("Name").GetComponent<UILabel>();
		nameLabel.text = Summer_Cache.inventoryData.GetInvenName(_now_selected_slot);
		UILabel costText = _translateWindow.transform.FindChild("RightContent").FindChild("CostWord").GetComponent<UILabel>();
		
		GameObject bgObj = this._selectButtonBg.transform.parent.gameObject;
		KIconTextureSprite icon = bgObj.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
		
		InventoryBase _base = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot);
		if(_base != null && _base.type == KGameDefine.InventoryType.HERO){
			if(this._pet != null){
				this._pet.Release();
				this._pet = null;
			}
			if(this._target_pet != null){
				this._target_pet.Release();
				this._target_pet = null;
			}
			
			// The hero model is created once and then reused. A later hero selection only swaps
			// the model it shows.
			if(this._hero == null){
				this._hero = new SKHeroObjBase(_attributeManager, _base.id, -1);
				_hero.SetParent( nameLabel.transform.parent);
				_hero.SetTransform(new Vector3(-465, 56, -10), new Vector3(1.0f, 1.0f, 1.0f));
				_hero.SetLayer("GameUI");
			}else{
				this._hero.SetActive(true);
				this._hero.SwapHeroAndWeapon(_base.id, -1);
			}
			
			InventoryHero invenH = new InventoryHero(_base);
			int cost = GetCostMoney();
			costText.text = "" + cost;

			// For heroes, the target is drawn as an icon. With no target, the empty icon and the
			// "unknown" background show instead.
			if(_now_target_id >= 0){
				this._selectButtonBg.SetActive(false);
				icon.Init(KGameDefine.InventoryType.HERO, _now_target_id);
			}else{
				this._selectButtonBg.SetActive(true);
				icon.Init(KGameDefine.InventoryType.NONE, 0);
			}
		}else if(_base != null && _base.type == KGameDefine.InventoryType.PET){

			// The hero model is only hidden, not released, so the hero branch can reuse it later.
			if(this._hero != null){
				this._hero.SetActive(false);
			}

			// Pet models are always released and created again, unlike the hero model.
			if(this._pet != null){
				this._pet.Release();
				this._pet = null;
			}

			this._pet = new SKPetObjBase(_attributeManager,_base.id, false);
			_pet.SetParent(nameLabel.transform.parent);
			_pet.SetTransform(new Vector3(-465, 56, -10), new Vector3(1.0f, 1.0f, 1.0f));
			_pet.SetLayer("GameUI");

			InventoryPet invenH = new InventoryPet(_base);
			int cost = GetCostMoney();
			costText.text = "" + cost;

			if(_target_pet != null){
				_target_pet.Release();
				_target_pet = null;
			}

			// For pets, the target is drawn as a second 3D model placed inside the target button.
			if(_now_target_id >= 0){
				this._selectButtonBg.SetActive(false);
				_target_pet = new SKPetObjBase(_attributeManager, _now_target_id, false);
				_target_pet.SetParent(_selectButtonBg.transform.parent);
				_target_pet.SetTransform(new Vector3(42, 20, -10), new Vector3(1.0f, 1.0f, 1.0f));
				_target_pet.SetLayer("GameUI");
			}else{
				this._selectButtonBg.SetActive(true);
			}
		}else if (_base == null){
			if(this._hero != null){
				this._hero.SetActive(false);
			}
			if(this._pet != null){
				this._pet.Release();
				this._pet = null;
			}
			if(this._target_pet != null){
				this._target_pet.Release();
				this._target_pet = null;
			}

			
			if(this._now_target_id >= 0){
				this._selectButtonBg.SetActive(false);
				_target_pet = new SKPetObjBase(_attributeManager, _now_target_id, false);
				_target_pet.SetParent(_selectButtonBg.transform.parent);
				_target_pet.SetTransform(new Vector3(42, 20, -10), new Vector3(1.0f, 1.0f, 1.0f));
				_target_pet.SetLayer("GameUI");
			}else{
				this._selectButtonBg.SetActive(true);
			}

			costText.text = "0";
		}

		// Handlers are assigned rather than added, so calling this method again does not stack
		// duplicate callbacks.
		UIEventListener.Get(bgObj).onClick = SelectTargetOnClick;
		UIEventListener.Get(_translateWindow.transform.FindChild("RightContent").FindChild("RefreshButton").gameObject).onClick = HeroRefreshButtonOnClick;
		_translateWindow.transform.FindChild("RightContent").FindChild("RefreshButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRANS");
		UIEventListener.Get(_translateWindow.transform.FindChild("RightContent").FindChild("AutoRefreshButton").gameObject).onClick = AutoRefreshButtonOnClick;
		_translateWindow.transform.FindChild("RightContent").FindChild("CostHint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_PET_COST");
		_translateWindow.transform.FindChild("PetNotice").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRANS_PET_RULE");
		_translateWindow.transform.FindChild("RightContent").FindChild("AutoTarget").FindChild("Name").GetComponent<UILabel>().text = "自动转换目标";

	}

	/// <summary>
	/// The target picker cannot be opened while auto conversion runs.
	/// </summary>
	private void SelectTargetOnClick(GameObject sender)
	{
		if(autoButtonPressed == false)
			InitSelectWindow();
	}

	private void SelectTargetCloseOnClick(GameObject sender)
	{
		_targetSelectWindow.SetActive(false);
	}

	/// <summary>
	/// Fills the target pop-up with the convert ids listed for the selected item's rarity, after
	/// destroying the previous entries. Each entry is named "Target" plus its table index, so
	/// `EachTargetOnClick` can map a click back to the table. With no hero or pet selected, it
	/// shows a message and the pop-up stays closed.
	/// </summary>
	private void InitSelectWindow()
	{
		newbie_hero_target_id = -1;
		// Starting the cursor at the current target means that pressing confirm without clicking
		// keeps the old target.
		_target_cursor = _now_target_id;
		GameObject hero_target_temp = null;
		InventoryBase _base = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot);
		if(_base != null && _base.type == KGameDefine.InventoryType.HERO){
			_targetSelectWindow.SetActive(true);
			UIEventListener.Get(_targetSelectWindow.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject).onClick = SelectTargetCloseOnClick;
			_targetSelectWindow.transform.FindChild("Title").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRANS_SELECT_TITLE");
			_targetSelectWindow.transform.FindChild("ConfirmButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_SELECT");

			InventoryHero invenH = new InventoryHero(_base);

			for(int i = 0; i < _target_list.Count; i++){
				GameObject temp = (GameObject) _target_list[i];
				// The entry is detached before `Destroy`, which takes effect later in the frame.
				// Detaching keeps the old entry out of the grid layout done by `Reposition` below.
				temp.transform.parent = null;
				Destroy(temp);
			}
			_target_list.Clear();

			// The rarity selects a row of convert ids. For example, rarity 2 lists
			// `sHeroConvertID[2][0..n-1]`, and entry i gets the name "Target"+i.
			int length = KGameData.sHeroConvertID[invenH.rare].Length;
			for(int i = 0; i < length; i++){
				int convert_id = KGameData.sHeroConvertID[invenH.rare][i];
				GameObject hero_target = (GameObject) Instantiate(_cTargetObj);
				hero_target.name = "Target" + i;
				hero_target.transform.parent = _targetSelectWindow.transform.FindChild("Content").FindChild("Grid");
				hero_target.transform.localScale = Vector3.one;
				hero_target.transform.localPosition = new Vector3(0,0,-10);
				hero_target.SetActive(true);

				KIconTextureSprite icon = hero_target.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
				icon.Init(KGameDefine.InventoryType.HERO, convert_id);

				string name = KMulLanguage.sGetHeroName(convert_id);
				hero_target.transform.FindChild("Name").GetComponent<UILabel>().text = name;

				UISprite bg = hero_target.transform.FindChild("BG").GetComponent<UISprite>();
				// Hero entries mark the current target by switching the background sprite.
				if(_now_target_id == convert_id){
					bg.spriteName = "42";
				}else{
					bg.spriteName = "29";
				}

				_target_list.Add(hero_target);
				UIEventListener.Get(hero_target).onClick = EachTargetOnClick;
				if(convert_id == ValvaVio_Caches.sCharData.mHeroID){
					newbie_hero_target_id = i;
					hero_target_temp = hero_target;
				}
			}
			_targetSelectWindow.transform.FindChild("Content").FindChild("Grid").GetComponent<UIGrid>().Reposition();
			GameObject confirmButton = _targetSelectWindow.transform.FindChild("ConfirmButton").gameObject;
			UIEventListener.Get(confirmButton).onClick = ConfirmOnClick;
		}else if(_base != null && _base.type == KGameDefine.InventoryType.PET){
			_targetSelectWindow.SetActive(true);
			UIEventListener.Get(_targetSelectWindow.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject).onClick = SelectTargetCloseOnClick;
			_targetSelectWindow.transform.FindChild("Title").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TRANS_SELECT_TITLE");
			_targetSelectWindow.transform.FindChild("ConfirmButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_SELECT");

			InventoryPet invenH = new InventoryPet(_base);

			for(int i = 0; i < _target_list.Count; i++){
				GameObject temp = (GameObject) _target_list[i];
				temp.transform.parent = null;
				Destroy(temp);
			}
			_target_list.Clear();

			// The scroll position is reset before the entries are built and again at the end of
			// the method.
			_targetSelectWindow.transform.FindChild("Content").GetComponent<UIDraggablePanel>().ResetPosition();
			int length = KGameData.sPetConvertID[invenH.rare].Length;
			for(int i = 0; i < length; i++){
				int convert_id = KGameData.sPetConvertID[invenH.rare][i];
				GameObject pet_target = (GameObject) Instantiate(_cTargetObj);
				pet_target.name = "Target" + i;
				pet_target.transform.parent = _targetSelectWindow.transform.FindChild("Content").FindChild("Grid");
				pet_target.transform.localScale = Vector3.one;
				pet_target.transform.localPosition = new Vector3(0,0,-10);
				pet_target.SetActive(true);

				InventoryGrid icon = pet_target.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
				icon.SetInventoryData(KGameDefine.InventoryType.PET, convert_id, invenH.rare);


				string name = KMulLanguage.sGetPetName(convert_id);
				pet_target.transform.FindChild("Name").GetComponent<UILabel>().text = name;

				// Pet entries mark the current target through the grid's selected state, not
				// through a sprite name.
				if(_now_target_id == convert_id){
					icon.SetSelected(true);
				}else{
					icon.SetSelected(false);
				}

				_target_list.Add(pet_target);
				UIEventListener.Get(pet_target).onClick = EachTargetOnClick;
			}

			_targetSelectWindow.transform.FindChild("Content").FindChild("Grid").GetComponent<UIGrid>().Reposition();
			GameObject confirmButton = _targetSelectWindow.transform.FindChild("ConfirmButton").gameObject;
			UIEventListener.Get(confirmButton).onClick = ConfirmOnClick;
		}else{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TRANS_NO_SELECT"));
			return; //no inventory is selected, no target select window
		}

		_targetSelectWindow.transform.FindChild("Content").GetComponent<UIDraggablePanel>().ResetPosition();
	}

	private void CloseBtnOnClick(GameObject sender)
	{
		// The window cannot be closed while auto conversion runs.
		if(autoButtonPressed == false)
			_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
	}

	private void ConfirmOnClick(GameObject sender)
	{
		// Commits the highlighted choice and redraws the right panel with the new target.
		_now_target_id = _target_cursor;
		_targetSelectWindow.SetActive(false);

		InitRightContent();
	}

	/// <summary>
	/// Parses the index from the entry's name, so "Target3" gives 3. It then reads the id from the
	/// same rarity row that `InitSelectWindow` used, so the two stay in step only while the
	/// selected item is unchanged.
	/// </summary>
	private void EachTargetOnClick(GameObject sender){
		int index = int.Parse(sender.name.Substring ("Target".Length));
		InventoryBase _base = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot);
		if(_base != null && _base.type == KGameDefine.InventoryType.HERO){
			InventoryHero invenH = new InventoryHero(_base);
			_target_cursor = KGameData.sHeroConvertID[invenH.rare][index];
		}else if(_base != null && _base.type == KGameDefine.InventoryType.PET){
			InventoryPet invenH = new InventoryPet(_base);
			_target_cursor = KGameData.sPetConvertID[invenH.rare][index];
		}

		
		// Moves the highlight to the clicked entry through each entry's `InventoryGrid` child.
		for(int i = 0; i < _target_list.Count; i++){
			GameObject now = (GameObject)_target_list[i];
			InventoryGrid grid = now.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
			if(index == i){
				grid.SetSelected(true);
				continue;
			}
			grid.SetSelected(false);
		}
	}

	/// <summary>
	/// Switches the left panel between heroes and pets and clears both the selection and the
	/// target. The label is set to the name of the mode the button switches back to. For example,
	/// after switching to `PET`, the label reads the hero text.
	/// </summary>
	private void HeroPetBtnOnClick(GameObject sender){
		if(this.autoButtonPressed == false){
			UILabel buttonLabel = _translateWindow.transform.FindChild("BG").FindChild("ChangeButton").FindChild("Label").GetComponent<UILabel>();
			if(this._leftType == LeftType.HERO){
				this.PetNotice.SetActive(true);
				buttonLabel.text = KMulLanguage.sGetText("S_HERO");
				this._leftType = LeftType.PET;
			}else{
				this.PetNotice.SetActive(true);
				buttonLabel.text = KMulLanguage.sGetText("S_PET");
				this._leftType = LeftType.HERO;
			}
			InitLeftPanel();
			_now_selected_slot = -99;
			_now_target_id = -99;
			InitRightContent();
		}
	}

	/// <summary>
	/// Builds the conversion request body, which holds only the selected slot, for example
	/// {"slot_at":12}.
	/// </summary>
	string GNID_Translate()
	{
		JSONClass json = new JSONClass();
		json["slot_at"].AsInt = _now_selected_slot;
		return json.ToJsonString();
	}

	/// <summary>
	/// Runs checks in order before a single conversion: enough money, a target chosen, an item
	/// selected, and a target that differs from the item's current id. Only then does it open the
	/// pay-confirm panel, which calls `HeroRefreshConnect` once the player accepts.
	/// </summary>
	private void HeroRefreshButtonOnClick(GameObject sender)
	{
		//开始连接
		if(autoButtonPressed == false){
			if(ValvaVio_Caches.sCharData.mMoney >= GetCostMoney()){
				if ( _now_target_id < 0  ) { //没有选择目标的时候，连接报错
					_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TRANS_NO_SELECT"));
					return;
				}
				
				
				InventoryBase _base = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot);
				if(_base != null && (_base.type == KGameDefine.InventoryType.HERO || _base.type == KGameDefine.InventoryType.PET)){
					if(_now_target_id == _base.id)
					{
						string inventoryName;
						if(_base.type == KGameDefine.InventoryType.HERO){
							inventoryName = KMulLanguage.sGetHeroName(_base.id);
						}else{
							inventoryName = KMulLanguage.sGetPetName(_base.id);
						}
						
						_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_TRANS_SAME_TARGET", new object[]{inventoryName}));
						return;
					}else{
						// `OpenOnce` takes a persist key, so this prompt is tied to
						// `TRANSLATE_FORGET`.
						_connectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.TRANSLATE_FORGET, "转换宠物将遗忘\n现有技能哦", HeroRefreshConnect);
						return;
					}
				}else{
					_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TRANS_NO_SELECT"));
				}
			}else{
				_connectPanel.messageDialog.ShowLackMoney();
			}
		}
	}

	/// <summary>
	/// Sends one conversion and closes the confirm panel. The response goes to
	/// `NCDCallback_HeroRefresh`.
	/// </summary>
	private void HeroRefreshConnect(){
		_connectPanel.Connect(NetAction.GAME_HERO_REFRESH, GNID_Translate, NCDCallback_HeroRefresh);
		_connectPanel.GetPayConfirmPanel().Close();
	}

	/// <summary>
	/// Toggles auto conversion. While it runs, a press pauses the connector and restores the label
	/// and handler. While it is stopped, the same checks as a single conversion run, then the
	/// confirm panel leads to `AutoHeroRefreshConnect`. The money check comes first in both states.
	/// </summary>
	private void AutoRefreshButtonOnClick(GameObject sender)
	{
		if(ValvaVio_Caches.sCharData.mMoney < GetCostMoney()){
			_connectPanel.messageDialog.ShowLackMoney();
			return;
		}
		if(autoButtonPressed == true){//在连接的时候，这个时候讲连接器暂停
			this._auto_conn.pause();
			sender.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_AUTO_TRANS");
			UIEventListener.Get(sender).onClick = AutoRefreshButtonOnClick;
			
			this.autoButtonPressed = false;
		}else{//没有连接的时候，开始连接。
			InventoryBase _base = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot);
			if ( _now_target_id < 0  ) { //没有选择目标的时候，连接报错
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TRANS_NO_TARGET"));
				return;
			}
			if(_now_target_id == _base.id){
				string inventoryName;
				if(_base.type == KGameDefine.InventoryType.HERO){
					inventoryName = KMulLanguage.sGetHeroName(_base.id);
				}else{
					inventoryName = KMulLanguage.sGetPetName(_base.id);
				}
				
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_TRANS_SAME_TARGET", new object[]{inventoryName}));
				return;
			}
			
			if ( _now_target_id >= 0 ) {
				_connectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.TRANSLATE_FORGET, "转换宠物将遗忘\n现有技能哦", AutoHeroRefreshConnect);
			}
		}
	}

	// 启动自动connection
	private void AutoHeroRefreshConnect() {
		this.autoButtonPressed = true;
		_translateWindow.transform.FindChild("RightContent").FindChild("AutoRefreshButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_STOP_TRANS");
		// Hands `ConnectRefreshOnce` to the connector with 1.0f, then calls `CallbackFinish`.
		// `NCDCallback_HeroRefresh_Auto` uses the same pair each time it continues the loop.
		this._auto_conn.start(ConnectRefreshOnce, 1.0f);
		this._auto_conn.CallbackFinish();
		_connectPanel.GetPayConfirmPanel().Close();
	}

	//在连接的时候会调用这个，然后连接Refresh.
	private void ConnectRefreshOnce() {
		// Sends one conversion. A success goes to the auto callback, and `StopAutoConn` is passed
		// as the extra callback so that the loop can be ended through it.
		_connectPanel.Connect(NetAction.GAME_HERO_REFRESH, GNID_Translate, NCDCallback_HeroRefresh_Auto, StopAutoConn);
	}

	//将链接关闭
	private void StopAutoConn() {
		// Resets the connector, the button label, the handler and the flag. These are the same
		// steps as pausing by hand.
		GameObject button = _translateWindow.transform.FindChild("RightContent").FindChild("AutoRefreshButton").gameObject;
		this._auto_conn.pause();
		button.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_AUTO_TRANS");
		UIEventListener.Get(button).onClick = AutoRefreshButtonOnClick;
		this.autoButtonPressed = false;
	}
	
	
	/// <summary>
	/// Applies the result of one auto step, then decides whether to keep going. If the result still
	/// differs from the target and money covers the new cost, the loop is started again. If money
	/// is short, it stops and shows the lack-money dialog. Otherwise the result equals the target,
	/// so it shows the match, stops and plays the effect.
	/// </summary>
	private void NCDCallback_HeroRefresh_Auto(JsonData jsonData)
	{	
		GameObject button = _translateWindow.transform.FindChild("RightContent").FindChild("AutoRefreshButton").gameObject;
		// The shared handler runs first because it updates money and the cost counter, and the
		// check below uses both.
		NCDCallback_HeroRefresh(jsonData);
		InventoryBase _base = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot);
		if(_base != null && _base.type == KGameDefine.InventoryType.HERO){
			InventoryHero invenH = new InventoryHero(_base);
			// The cost is read after `translate_num` was incremented, so each step is checked
			// against the next, higher price.
			int cost = GetCostMoney();

			if(_base.id != _now_target_id && ValvaVio_Caches.sCharData.mMoney >= cost){
				this._auto_conn.CallbackFinish();
				this._auto_conn.start(this.ConnectRefreshOnce, 1.0f);
				return;
			}else if(ValvaVio_Caches.sCharData.mMoney < cost){
				StopAutoConn();
				_connectPanel.messageDialog.ShowLackMoney();
				return;
			}
		}else if(_base != null && _base.type == KGameDefine.InventoryType.PET){
			InventoryPet invenH = new InventoryPet(_base);
			int cost = GetCostMoney();
			
			if(_base.id != _now_target_id && ValvaVio_Caches.sCharData.mMoney >= cost){
				this._auto_conn.CallbackFinish();
				this._auto_conn.start(this.ConnectRefreshOnce, 1.0f);
				return;
			}else if (ValvaVio_Caches.sCharData.mMoney < cost){
				StopAutoConn();
				_connectPanel.messageDialog.ShowLackMoney();
				return;
			}
		}

		string inventoryName;
		if(_base.type == KGameDefine.InventoryType.HERO){
			inventoryName = KMulLanguage.sGetHeroName(_base.id);
		}else{
			inventoryName = KMulLanguage.sGetPetName(_base.id);
		}
		_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_TRANS_SAME_TARGET", new object[]{inventoryName}));
		
		StopAutoConn();
		_translate_effect.Play();
	}

	/// <summary>
	/// Applies a conversion response to the caches, then redraws both panels. Each section runs
	/// only when its key is present: "money", "update_hero" and "update_inven".
	/// </summary>
	private void NCDCallback_HeroRefresh(JsonData jsonData)
	{
		if(jsonData.Contains("money")){
			ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		}
		if(jsonData.Contains("update_hero")){
			int pre_lead_id = Sky_Caches.heroCache.lead_id;
			Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
			// When the lead hero changes, the character data and the info panel are updated so the
			// rest of the UI shows it.
			if(pre_lead_id != Sky_Caches.heroCache.lead_id){
				ValvaVio_Caches.sCharData.mHeroID = Sky_Caches.heroCache.GetLeadHeroID();
				_charInfoPanelManager.InitCharInfoPanelByCache();
			}
		}
		if(jsonData.Contains("update_inven")){//update_inventory
			Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
			// The pet list is rebuilt from the updated inventory. The hero list needs no rebuild
			// here because `InitLeftPanel` rebuilds it.
			_pet_list.Clear(); //clear cache
			_pet_list = GetFilteredInventory(KGameDefine.InventoryType.PET);
		}

		// Counted here on the client, so `GetCostMoney` returns a higher cost for the next
		// conversion.
		Summer_Cache.forgeCountCache.translate_num ++; 


		_translate_effect.Play();
		InitLeftPanel();
		InitRightContent();
		InventoryBase _base = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot);
		if(_base != null){
			// Shows the success message when the converted item now has the target's id.
			if((_base.type == KGameDefine.InventoryType.HERO || _base.type == KGameDefine.InventoryType.PET) && _now_target_id == _base.id)
			{
				string inventoryName;
				if(_base.type == KGameDefine.InventoryType.HERO){
					inventoryName = KMulLanguage.sGetHeroName(_base.id);
				}else{
					inventoryName = KMulLanguage.sGetPetName(_base.id);
				}
				
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_TRANS_SAME_TARGET", new object[]{inventoryName}));
				return;
			}
		}
		
	}

	/// <summary>
	/// Rebuilds the left panel for the current `_leftType`. Pets get one cell each, named "Grid"+i.
	/// Heroes get pages of 9 cells from the page prefab, with each page named "Grids"+i and its
	/// cells named Grid1 to Grid9. It also refreshes the money label.
	/// </summary>
	private void InitLeftPanel(){
		_translateWindow.transform.FindChild("Inventory").GetComponent<UIDraggablePanel>().ResetPosition();

		for(int i = 0; i < _select_grids.Count; i++){
			GameObject now = (GameObject) _select_grids[i];
			now.transform.parent = null;
			// Unity's `Destroy` takes effect later in the frame, so the children can still be
			// collected and destroyed after this call.
			Destroy(now);

			BoxCollider[] boxCols = now.GetComponentsInChildren<BoxCollider>();
			for(int index = 0; index < boxCols.Length; index++){
				boxCols[index].gameObject.transform.parent = null;
				Destroy(boxCols[index].gameObject);
			}
		}
		_select_grids.Clear();

		GameObject goal_temp = null;
		newbie_weapon_index = -1;
		if(_leftType == LeftType.PET){
			for(int i = 0; i < _pet_list.Count; i++){
				GameObject translate_temp = (GameObject) Instantiate(_cTargetObj);
				translate_temp.SetActive(true);
				translate_temp.name = "Grid" + i;
				translate_temp.transform.parent = _translateWindow.transform.FindChild("Inventory").FindChild("HeroPet");
				// Links the cell to the scroll panel so that dragging on a cell scrolls the list.
				translate_temp.GetComponent<UIDragPanelContents>().draggablePanel = translate_temp.transform.parent.GetComponent<UIDraggablePanel>();
				translate_temp.transform.localScale = Vector3.one;
				translate_temp.transform.localPosition = new Vector3(0,0,-10);
				_select_grids.Add(translate_temp);

				UILabel nameText = translate_temp.transform.FindChild("Name").GetComponent<UILabel>();
				InventoryGrid grid = translate_temp.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
				InventoryBase _base = (InventoryBase)_pet_list[i];
				
				grid.SetInventoryDataWithEquip(_base.slot_id);
				nameText.text = Summer_Cache.inventoryData.GetInvenName(_base.slot_id);
				
				UIEventListener.Get(translate_temp.gameObject).onClick = InvenOnClick;
			}
		}else{
			_hero_list = GetFilteredInventory(KGameDefine.InventoryType.HERO);
			// For example, 10 heroes give 2 pages, with 8 cells left empty. 9 heroes also give 2
			// pages, the second one fully empty. 0 heroes give no pages.
			int gridNum = (_hero_list.Count / 9 ) + 1;
			if(_hero_list.Count <= 0){
				gridNum = 0;
			}
			int index = 0;
			for(int i = 0; i < gridNum; i++){
				GameObject translate_temp = (GameObject) Instantiate(_cObj);
				translate_temp.name = "Grids" +  i;
				translate_temp.transform.parent = _translateWindow.transform.FindChild("Inventory").FindChild("HeroPet");
				translate_temp.transform.localScale = Vector3.one;
				translate_temp.transform.localPosition = new Vector3(0,0,-10);
				_select_grids.Add(translate_temp);
				BoxCollider[] boxCols = translate_temp.GetComponentsInChildren<BoxCollider>();

				for(int j = 0; j < 9; j++){
					GameObject each_grid = translate_temp.transform.FindChild("Grid" + (j + 1)).gameObject;
					UISprite bg = each_grid.transform.FindChild("Bg").GetComponent<UISprite>();
					UILabel nameText = each_grid.transform.FindChild("Name").GetComponent<UILabel>();
					InventoryGrid grid = each_grid.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
					// The index runs across pages, so cell j on page i shows hero i*9+j. Cells
					// past the end of the list are hidden and show no name.
					if(index < _hero_list.Count){
						InventoryBase _base = (InventoryBase)_hero_list[index];
						grid.SetInventoryData(_base.slot_id);
						bg.alpha = 1.0f;
						
						nameText.text = Summer_Cache.inventoryData.GetInvenName(_base.slot_id);
						
						UIEventListener.Get(each_grid.gameObject).onClick = InvenOnClick;
						
						InventoryHero invenH = new InventoryHero(_base);
						
						// Only cells on the first page qualify, and only the first match is kept.
						if(invenH.rare == 0 && goal_temp == null && i == 0 && invenH.id != ValvaVio_Caches.sCharData.mHeroID){
							goal_temp = each_grid.gameObject;
							newbie_weapon_index = i * 9 + j;
						}
					}else{
						grid.gameObject.SetActive(false);
						bg.alpha = 0.0f;
						nameText.text = string.Empty;
					}

					index ++;
				}
			}
		}
		
		_translateWindow.transform.FindChild("Inventory").FindChild("HeroPet").GetComponent<UIGrid>().Reposition();

		_translateWindow.transform.FindChild("MoneyWord").GetComponent<UILabel>().text = ValvaVio_Caches.sCharData.mMoney + "";
		_translateWindow.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Maps a clicked cell back to a list entry. Pet cells are indexed directly, so "Grid5" gives
	/// 5. Hero cells use 1-based names on numbered pages, so "Grid3" on page "Grids1" gives 1*9+3-1
	/// = 11. An index past the end of the list is ignored.
	/// </summary>
	private void InvenOnClick(GameObject sender){
		if(autoButtonPressed == true)
			return;
			
		int index = int.Parse(sender.name.Substring ("Grid".Length));
		InventoryBase saveBase = null;
		if(_leftType == LeftType.HERO){
			index = int.Parse(sender.transform.parent.name.Substring("Grids".Length)) * 9 + index - 1;
			if(index < _hero_list.Count)
				saveBase = _hero_list[index];
		}else{
			if(index < _pet_list.Count)
				saveBase = _pet_list[index];
		}
		if(saveBase != null){
			_now_selected_slot = saveBase.slot_id;
			// A confirmed target is kept only when its rarity matches the new item's rarity.
			// Otherwise it is cleared, because targets are listed per rarity.
			if(_now_target_id > 0){
				if(saveBase.type == KGameDefine.InventoryType.HERO){
					int rare = KGameData.sJSData_HeroData[_now_target_id]["rare"].toInt();
					if(rare != KGameData.sJSData_HeroData[saveBase.id]["rare"].toInt()){
						_now_target_id = -99;
					}
				}else{
					int rare = KGameData.sJSData_PetData[_now_target_id]["rare"].toInt();
					if(rare != KGameData.sJSData_PetData[saveBase.id]["rare"].toInt()){
						_now_target_id = -99;
					}
				}
			}
			InitRightContent();
		}
	}

	/// <summary>
	/// Asks for a server fetch when either cache is missing or either cache has its reload flag
	/// set.
	/// </summary>
	bool IsNeedConnect(){
		bool bRet = false;
		
		if (Summer_Cache.inventoryData == null) 
			return true;
		
		if (Sky_Caches.heroCache == null) 
			return true;
		
		bRet |= Summer_Cache.inventoryData.mReloadFlag;
		bRet |= Sky_Caches.heroCache.mReloadFlag;
		
		return bRet;
	}
	
	public void EnterTranslate()
	{
		EnterTranslate(LeftType.PET);
	}

	/// <summary>
	/// Loads the inventory from the server first when the caches need it. In both paths the pet
	/// list is built before the window status changes to translate.
	/// </summary>
	public void EnterTranslate(LeftType subtype)
	{
		this._leftType = subtype;
		if(IsNeedConnect()){
			_connectPanel.Connect(NetAction.GAME_WHOLE_INVENTORY, AttributeScript.GNID_Get, NCDCallback_Get_Translate);
		}else{
			_pet_list.Clear();
			_pet_list = GetFilteredInventory(KGameDefine.InventoryType.PET);
			_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_TRANSLATE);
		}
	}
	
	public void NCDCallback_Get_Translate(JsonData jsonData)
    {
		// Clears the inventory cache before loading the full inventory, so entries from earlier
		// data do not carry over.
		Summer_Cache.inventoryData.ZeroData();
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		Summer_Cache.forgeCountCache.InitForgeCount(jsonData); 
		Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
		_pet_list.Clear();
		_pet_list = GetFilteredInventory(KGameDefine.InventoryType.PET);
		_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_TRANSLATE);
    }

	/// <summary>
	/// Collects entries of the given type that have `num &gt;= 0` and `level == 0`. Entries from
	/// the main inventory are sorted by rarity, highest first, and equipped entries of the same
	/// kind are appended after them unsorted. For example, rarities 1, 3, 2 become 3, 2, 1,
	/// followed by any equipped items.
	/// </summary>
	public List<InventoryBase> GetFilteredInventory(KGameDefine.InventoryType _type){
		List<InventoryBase> list = new List<InventoryBase>();

		for(int i = 0; i < Summer_Cache.inventoryData.inventoryList.Length; i++){
			InventoryBase _base = Summer_Cache.inventoryData.inventoryList[i];

			if(_base == null)
				continue;
			
			KGameDefine.InventoryType type = _base.type;
			if(_base.num < 0 )
				continue;

			if(type == KGameDefine.InventoryType.HERO || type == KGameDefine.InventoryType.PET){
				if(type == _type){
					if(_base.level == 0)
						list.Add(_base);
				}
			}
		}
		// Reads the rarity through `InventoryPet` for both heroes and pets. `List.Sort` is not
		// stable, so items of equal rarity can change order between rebuilds.
		list.Sort(delegate(InventoryBase left, InventoryBase right){ //按照稀有度排序，.
			InventoryPet leftPet = new InventoryPet(left);
			InventoryPet rightPet = new InventoryPet(right);
			if(leftPet.rare < rightPet.rare){
				return 1;
			}else if(leftPet.rare == rightPet.rare){
				return 0;
			}else{
				return -1;
			}
		});
		

		for(int i = 0; i < Summer_Cache.inventoryData.equipedList.Count; i++){
			InventoryBase _base = (InventoryBase)Summer_Cache.inventoryData.equipedList[i];
			
			if(_base == null)
				continue;
			
			KGameDefine.InventoryType type = _base.type;
			if(_base.num < 0 )
				continue;
			
			if(type == KGameDefine.InventoryType.HERO || type == KGameDefine.InventoryType.PET){
				if(type == _type){
					if(_base.level == 0)
						list.Add(_base);
				}
			}
		}
		return list;
	}

	/**
	 * 获得转换的花费
	 */ 
	public int GetCostMoney(){
		// The cost grows linearly with the count of conversions. For example, an initial cost of
		// 1000 and an increment of 500 after 2 conversions give 2000, before the activity ratio is
		// applied.
		int cost = KGameData.sJsObjData_GameStaticValues["CHANGE_INIT_COST"].toInt() + Summer_Cache.forgeCountCache.translate_num * KGameData.sJsObjData_GameStaticValues["CHANGE_COST_INCRE"].toInt();
		// The activity ratio manager can scale the base cost while a `TranslateMoneyRatio`
		// activity applies.
		cost = ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.TranslateMoneyRatio, cost);
		return cost;
	}
	
}
