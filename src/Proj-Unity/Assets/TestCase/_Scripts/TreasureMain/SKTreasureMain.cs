/*
 * Runs the treasure panel and the treasure item types it shows. The panel asks the server for the
 * treasure list and lays the bag out as groups of twelve inventory grids. It keeps two shared
 * collections: _treasureArr holds bag treasures keyed by a non-negative list_id, and
 * _treasureEquipArr holds equipped ones at an index converted from a negative list_id. Equip,
 * increase, advance and sort-out requests go through mConnectPanel, and their callbacks update
 * these collections and the grids. The grids must be built by InitInventoryGridArr before any add,
 * set or remove touches a slot. Treasure.Create picks the subclass for an id, and each subclass
 * reads its stats from the static game data tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using SimpleJSON;
using UnityEngine;

public class SKTreasureMain : MonoBehaviour, KSubPanelBase
{
	/// <summary>
	/// GetInventoryGridArr maps slot 25 to group 25/12 = 2 and child 25%12 = 1, so it relies on
	/// each group prefab holding twelve InventoryGrid components.
	/// </summary>
	public const int INVENT_GROUP_NUM = 12;
	/// <summary>
	/// Sets the length of _treasureEquipArr and is also added to the grid count in InitTreasure.
	/// </summary>
	public const int EQUIP_NUM = 5;

	public KConnectPanel mConnectPanel;
	CommCallback mCloseCallback;

	public UIEventListener btnCloseEvent;
	public UIButton btnPackage;
	public UIButton btnClip;
	public UIButton btnSortOut;

	public UIDraggablePanel inventPanel;
	public UIGrid uiGrid;

	GameObject[] _inventGroupArr;
	/// <summary>
	/// Outer index is the group and inner index is the grid inside that group, filled from the
	/// children of each instantiated group.
	/// </summary>
	InventoryGrid[][] _inventGridArr;
	/// <summary>
	/// After TreasureArrAdd or TreasureArrSet, each key equals the treasure's list_id and slot_id.
	/// It is null before the first list load and after ResetAll.
	/// </summary>
	Dictionary<int, Treasure> _treasureArr;
	/// <summary>
	/// Indexed by the equip id that SKFiveElement.sConvetToEquipId derives from a negative list_id.
	/// ResetAll leaves it untouched.
	/// </summary>
	Treasure[] _treasureEquipArr;

	public SKFiveElement fiveElement;
	public SKTreasureInfo treasureInfo;

	/// <summary>
	/// CreateAndInit overwrites this default from the static value, and it is overwritten again
	/// whenever a list response carries max_num.
	/// </summary>
	public int max_num = 96;

	public UIButton btnHelp;
	public GameObject panelHelp;

	public UILabel[] labelMulLanguageArr;
	public UILabel[] labelMulLanguageArrHelp;

	public void InitMulLanguage()
	{
		KMulLanguage.sSetLabelText(labelMulLanguageArr,
			"S_TREASURE_AY","S_TREASURE_LIST",
			"S_TREASURE_SORTOUT","S_TREASURE_ROB",
			"S_INVENTORY");

		KMulLanguage.sSetLabelText(labelMulLanguageArrHelp,
			"S_TREASURE_HELP_0",
			"S_TREASURE_HELP_1",
			"S_TREASURE_HELP_2",
			"S_TREASURE_HELP_3",
			"S_TREASURE_HELP_4",
			"S_TREASURE_HELP_5",
			"S_TREASURE_HELP_6",
			"S_TREASURE_HELP_7"
		);
	}

	/// <summary>
	/// Places the loaded prefab at the parent's origin with unit scale. Init runs before max_num is
	/// read from the game static values.
	/// </summary>
	public static SKTreasureMain CreateAndInit(KConnectPanel connectPanel, Transform parent)
	{
		GameObject obj = Instantiate(Resources.Load("SKY/TreasureMain")) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		SKTreasureMain ret = obj.GetComponent<SKTreasureMain>();
		ret.Init(connectPanel);
		ret.max_num = KGameData.sJsObjData_GameStaticValues["TREASURE_INIT_NUM"].toInt();
		return ret;
	}

	public void Init(KConnectPanel connectPanel)
	{
		// Handlers are wired only on the first call, so later calls keep the first connect panel
		// and change nothing.
		if (mConnectPanel == null)
		{
			mConnectPanel = connectPanel;

			btnCloseEvent.onClick = BtnCloseEvent;
			UIEventListener.Get(btnPackage.gameObject).onClick = BtnPackageEvent;
			UIEventListener.Get(btnSortOut.gameObject).onClick = BtnSortOutEvent;

			UIEventListener.Get(btnHelp.gameObject).onClick = BtnHelpEvent;
			// The help panel also toggles itself, so a click anywhere on it hides it again.
			UIEventListener.Get(panelHelp).onClick = BtnHelpEvent;

			InitMulLanguage();
		}
	}

	private void BtnHelpEvent(GameObject gObj)
	{
		if (panelHelp.activeSelf)
		{
			panelHelp.SetActive(false);
		}
		else
		{
			panelHelp.SetActive(true);
		}
	}

	/// <summary>
	/// Advances the newbie close step before hiding the panel, then lets the main scene resume its
	/// own teaching if that manager exists.
	/// </summary>
	void BtnCloseEvent(GameObject gObj)
	{
		mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Close);
		ClosePanel();
		if (KCoreManager.inst.mMainSceneManager != null)
		{
			KCoreManager.inst.mMainSceneManager.TryToOpenMainSceneTeach();
		}
	}

	/// <summary>
	/// Init leaves the clip button unwired, so the caller must supply its handler here.
	/// </summary>
	public void InitBtnClipCallEvent(UIEventListener.VoidDelegate BtnClipEvent)
	{
		UIEventListener.Get(btnClip.gameObject).onClick = BtnClipEvent;
	}

	/// <summary>
	/// Hides and resets this panel before opening the inventory sub panel, so the two are not shown
	/// together.
	/// </summary>
	void BtnPackageEvent(GameObject gObj)
	{
		ClosePanel();
		KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.INVENTORY);
	}

	void BtnSortOutEvent(GameObject gObj)
	{
		mConnectPanel.Connect(NetAction.TREASURE_SORT_OUT, null, NetCallback_TreasureSortOut);
	}

	private void NetCallback_TreasureSortOut(JsonData json)
	{
		// Only a response that reports a change is applied. ResetAll destroys the old groups
		// first, and then the same json is read as a list response, so it must carry "list" to
		// rebuild the grids.
		if (json.Contains("change") && json["change"].toBool())
		{
			ResetAll();
			NetCallback_GetTreasureList(json);
			inventPanel.ResetPosition();
		}
	}

	/// <summary>
	/// The panel is not activated here; NetCallback_GetTreasureList does that when the list
	/// arrives.
	/// </summary>
	public void OpenPanel(CommCallback closeCallback)
	{
		mConnectPanel.Connect(NetAction.GET_TREASURE_LIST, null, NetCallback_GetTreasureList);
		mCloseCallback = closeCallback;
	}

	public void ClosePanel()
	{
		// ResetAll destroys the grid groups and clears the treasure cache before the object is
		// hidden.
		ResetAll();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds the view from a list response. If the upgrade-select teach step is still pending it
	/// takes priority over the select step.
	/// </summary>
	void NetCallback_GetTreasureList(JsonData data)
	{
		gameObject.SetActive(true);

		if (data.Contains("max_num"))
		{
			max_num = data["max_num"].toInt();
		}

		if (data.Contains("list"))
		{
			InitTreasure(data["list"]);
			InitFiveElement();

			if (KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Select))
			{
				StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Select);
			}
			else
			{
				StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Select);
			}
		}
		else
		{
			// With no "list" key, len 1 yields a single empty group of twelve grids, and the
			// dictionaries are not created.
			InitTreasureNone();
		}
	}

	void InitTreasureNone()
	{
		InitInventoryGridArr(1);
	}

	/// <summary>
	/// Returns early on an empty list, leaving the grids and both collections as they were. The
	/// grid count assumes the last entry has the highest list_id.
	/// </summary>
	void InitTreasure(JsonData data)
	{
		int len = data.Count;
		if (len <= 0)
		{
			return;
		}
		// For example, last list_id 30 gives 30 + 1 + 5 = 36 slots, which is three groups of
		// twelve.
		int arrLen = data[len - 1]["list_id"].toInt() + 1 + EQUIP_NUM;
		InitInventoryGridArr(arrLen);
		_treasureArr = new Dictionary<int, Treasure>();
		_treasureEquipArr = new Treasure[EQUIP_NUM];
		for (int i = 0; i < len; ++i)
		{
			JsonData itemData = data[i];
			int list_id = itemData["list_id"].toInt();
			Treasure trea = Treasure.Create(itemData);

			// Non-negative ids are bag slots. Negative ids are converted into an index of the
			// equip array.
			if (list_id >= 0)
			{
				TreasureArrAdd(list_id, trea);
			}
			else
			{
				int equipId = SKFiveElement.sConvetToEquipId(list_id);
				_treasureEquipArr[equipId] = trea;
			}
		}
	}

	/// <summary>
	/// Called again after every equip change so that the five-element view redraws from the current
	/// equip array.
	/// </summary>
	public void InitFiveElement()
	{
		fiveElement.InitElement(_treasureEquipArr);
		fiveElement.InitCallBack(FiveElementOnClik);
	}

	public InventoryGrid GetInventoryGridArr(int slot_id)
	{
		return _inventGridArr[slot_id / INVENT_GROUP_NUM][slot_id % INVENT_GROUP_NUM];
	}

	public void InitInventoryGridArr(int len)
	{
		// Ceiling division: 36 gives 3 groups, 37 gives 3 + 1 = 4, 1 gives 1, and 0 gives no
		// groups.
		int arrLen = len / INVENT_GROUP_NUM + (len % INVENT_GROUP_NUM > 0 ? 1 : 0);
		_inventGridArr = new InventoryGrid[arrLen][];
		_inventGroupArr = new GameObject[arrLen];
		for (int i = 0; i < arrLen; ++i)
		{
			GameObject o = GetInventoryGrid(i);
			_inventGridArr[i] = o.GetComponentsInChildren<InventoryGrid>();
			_inventGroupArr[i] = o;
		}
	}

	public GameObject GetInventoryGrid(int id)
	{
		GameObject obj = Instantiate(Resources.Load("SKY/InventGroup_base")) as GameObject;
		obj.transform.parent = uiGrid.gameObject.transform;
		obj.transform.localScale = Vector3.one;
        // Lays groups out side by side, so group 2 sits at x = 2 * cellWidth inside uiGrid.
        obj.transform.localPosition = new Vector3(uiGrid.cellWidth * id, 0);

		return obj;
	}

	/// <summary>
	/// Clears every grid's content but keeps the group objects, unlike ResetAll, which destroys
	/// them.
	/// </summary>
	public void InventoryGridArrReset()
	{
		if (_inventGridArr == null)
		{
			return;
		}
		for (int i = 0; i < _inventGridArr.Length; ++i)
		{
			for (int n = 0; n < _inventGridArr[i].Length; ++n)
			{
				_inventGridArr[i][n].ResetGrid();
			}
		}
	}

	public void ResetAll()
	{
		if (_inventGroupArr != null && _inventGroupArr.Length > 0)
		{
			for (int i = 0; i < _inventGroupArr.Length; ++i)
			{
				Destroy(_inventGroupArr[i]);
			}
			_inventGroupArr = null;
		}

		_inventGridArr = null;
		_treasureArr = null;
		// Without this, the next selection would try to deselect a grid in the destroyed groups.
		last_slot_id = -1;

		Sky_Caches.treasureCache.ClearAll();
	}
	
	/// <summary>
	/// A value of -1 means no bag slot is selected.
	/// </summary>
	int last_slot_id = -1;

	public void OnClickTreasureCallBack(InventoryBase invent)
	{
		SelectedInventroyGrid(invent.slot_id);
		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Equip);
	}

	/// <summary>
	/// Clicks on empty slots are ignored. Otherwise the previous slot is deselected before the new
	/// one is marked and shown.
	/// </summary>
	public void SelectedInventroyGrid(int id)
	{
		if (!_treasureArr.ContainsKey(id))
		{
			return;
		}

		if (last_slot_id != -1)
		{
			GetInventoryGridArr(last_slot_id).SetSelected(false);
		}
		last_slot_id = id;
		GetInventoryGridArr(id).SetSelected(true);
		ShowTreasureInfo(_treasureArr[id]);
	}

	/// <summary>
	/// Returns every bag treasure except the one at select_list_id. A negative id, meaning an
	/// equipped treasure, excludes none. The order follows dictionary enumeration.
	/// </summary>
	public List<Treasure> GetInventroyList(int select_list_id)
	{
		List<Treasure> ret = new List<Treasure>();
		foreach (KeyValuePair<int, Treasure> pair in _treasureArr)
		{
			if (select_list_id >= 0 && pair.Value.list_id == select_list_id)
			{
				continue;
			}
			ret.Add(pair.Value);
		}
		return ret;
	}

	public void ShowTreasureInfo(Treasure trea)
	{
		treasureInfo.SetTreasure(trea, GetInventroyList(trea.list_id), this);
	}

	/// <summary>
	/// Only TreasureAY items send an equip request, but the guide moves to the close step for any
	/// item.
	/// </summary>
	public void OnClickTreasureEquiptCallBack(InventoryBase invent)
	{
		if (invent is TreasureAY)
		{
			int list_id = (invent as Treasure).list_id;
			JSONClass jb = new JSONClass();
			jb["list_id"].AsInt = list_id;
			mConnectPanel.ConnectWithStr(NetAction.GET_TREASURE_EQUIPT, jb.ToJsonString(), NetCallback_TreasureEquipt);
		}

		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Close);
	}

	/// <summary>
	/// list_id is the source and insert_id the destination. A negative list_id means an unequip:
	/// the treasure in that equip slot moves to bag slot insert_id. Otherwise the bag treasure at
	/// list_id moves into the equip slot derived from insert_id, and any previous occupant returns
	/// to slot list_id.
	/// </summary>
	private void NetCallback_TreasureEquipt(JsonData data)
	{
		if (data.Contains("list_id") && data.Contains("insert_id"))
		{
			treasureInfo.ClosePanel();
			int list_id = data["list_id"].toInt();
			int insert_id = data["insert_id"].toInt();
			if (list_id < 0)
			{
				int equip_id = SKFiveElement.sConvetToEquipId(list_id);
				TreasureArrAdd(insert_id, _treasureEquipArr[equip_id]);
				TreasureEquiptArrRemove(equip_id);
			}
			else
			{
				int equip_id = SKFiveElement.sConvetToEquipId(insert_id);
				Treasure old = _treasureEquipArr[equip_id];
				Treasure select = _treasureArr[list_id];
				// The equipped treasure takes the negative insert_id, so a later unequip or
				// upgrade treats it as equipped.
				select.list_id = insert_id;
				TreasureEquiptArrAdd(equip_id, select);
				// The removal must come before adding old at the same key, because Dictionary.Add
				// throws on an existing key.
				TreasureArrRemove(list_id);
				if (old != null)
				{
					TreasureArrAdd(list_id, old);
				}
			}
			InitFiveElement();
		}
	}

	/// <summary>
	/// Sends the target's list_id together with the list ids of the material treasures as list_arr.
	/// </summary>
	public void OnClickTreasureIncrease(InventoryBase invent, List<int> listIdArr)
	{
		if (invent is TreasureAY)
		{
			int list_id = (invent as Treasure).list_id;
			JSONClass jb = new JSONClass();
			jb["list_id"].AsInt = list_id;

			JSONArray jarr = new JSONArray();
			for (int i = 0; i < listIdArr.Count; ++i)
			{
				jarr.Add(new JSONData(listIdArr[i]));
			}
			jb.Add("list_arr", jarr);

			mConnectPanel.ConnectWithStr(NetAction.GET_TREASURE_INCREASE, jb.ToJsonString(), NetCallback_TreasureIncrease);
		}
	}

	/// <summary>
	/// The server returns the upgraded treasure and the consumed materials. The treasure replaces
	/// the bag or equip entry by its list_id, each consumed id is cleared from the bag, and the
	/// info panel gets the remaining candidates.
	/// </summary>
	private void NetCallback_TreasureIncrease(JsonData json)
	{
		ValvaVio_Caches.sCharData.InitByJsonData(json);
		Treasure trea = Treasure.Create(json["trea_data"]);
		int list_id = trea.list_id;
		if (list_id >= 0)
		{
			TreasureArrSet(trea);
		}
		else
		{
			TreasureEquiptArrSet(trea);
		}
		TreasureArrRemove(json["remove_list"]);

		treasureInfo.UpdateIncreaseInfo(trea, GetInventroyList(trea.list_id));
	}

	/// <summary>
	/// Builds the same request shape as the increase request, but sends it to the advance action.
	/// </summary>
	public void OnClickTreasureAdvance(InventoryBase invent, List<int> listIdArr)
	{
		if (invent is TreasureAY)
		{
			int list_id = (invent as Treasure).list_id;
			JSONClass jb = new JSONClass();
			jb["list_id"].AsInt = list_id;

			JSONArray jarr = new JSONArray();
			for (int i = 0; i < listIdArr.Count; ++i)
			{
				jarr.Add(new JSONData(listIdArr[i]));
			}
			jb.Add("list_arr", jarr);

			mConnectPanel.ConnectWithStr(NetAction.GET_TREASURE_ADVANCE, jb.ToJsonString(), NetCallback_TreasureAdvance);
		}
	}

	/// <summary>
	/// Mirrors the increase callback but refreshes the info panel's advance view.
	/// </summary>
	private void NetCallback_TreasureAdvance(JsonData json)
	{
		ValvaVio_Caches.sCharData.InitByJsonData(json);
		Treasure trea = Treasure.Create(json["trea_data"]);
		int list_id = trea.list_id;
		if (list_id >= 0)
		{
			TreasureArrSet(trea);
		}
		else
		{
			TreasureEquiptArrSet(trea);
		}
		TreasureArrRemove(json["remove_list"]);

		treasureInfo.UpdateAdvanceInfo(trea, GetInventroyList(trea.list_id));
	}

	public void TreasureEquiptArrSet(Treasure trea)
	{
		int equip_id = SKFiveElement.sConvetToEquipId(trea.list_id);
		_treasureEquipArr[equip_id] = trea;
	}

	public void TreasureEquiptArrAdd(int id, Treasure trea)
	{
		_treasureEquipArr[id] = trea;
	}
	public void TreasureEquiptArrRemove(int id)
	{
		_treasureEquipArr[id] = null;
	}

	/// <summary>
	/// Uses the indexer, so an existing entry at this list_id is replaced rather than throwing, and
	/// its grid is re-initialised.
	/// </summary>
	public void TreasureArrSet(Treasure trea)
	{
		trea.slot_id = trea.list_id;
		_treasureArr[trea.list_id] = trea;
		GetInventoryGridArr(trea.list_id).InitGrid(trea, OnClickTreasureCallBack);
	}

	/// <summary>
	/// Dictionary.Remove returns false on a missing key, but the grid reset still runs, so the grid
	/// for list_id must exist.
	/// </summary>
	public void TreasureArrRemove(int list_id)
	{
		_treasureArr.Remove(list_id);
		GetInventoryGridArr(list_id).ResetGrid();
	}

	/// <summary>
	/// Writes list_id into the treasure so the item and its key stay in step. Add throws if the
	/// slot is already occupied.
	/// </summary>
	public void TreasureArrAdd(int list_id, Treasure trea)
	{
		trea.slot_id = list_id;
		trea.list_id = list_id;
		_treasureArr.Add(list_id, trea);
		GetInventoryGridArr(list_id).InitGrid(trea, OnClickTreasureCallBack);
	}

	/// <summary>
	/// Expects a json array of list ids and removes each one in turn.
	/// </summary>
	public void TreasureArrRemove(JsonData json)
	{
		for (int i = 0; i < json.Count; ++i)
		{
			TreasureArrRemove(json[i].toInt());
		}
	}

	/// <summary>
	/// Clicks on empty equip slots are ignored.
	/// </summary>
	public void FiveElementOnClik(int id)
	{
		if (_treasureEquipArr[id] != null)
		{
			ShowTreasureInfo(_treasureEquipArr[id]);
		}
	}

	/// <summary>
	/// Closes the previous teach step, which relies on steps being consecutive enum values, then
	/// picks a focus object and text for this step. The select step runs only if still pending. The
	/// upgrade step needs equip slot 0 filled. The equip and close steps only set a focus, and
	/// other steps open with a null focus.
	/// </summary>
	public void StartNewGuide(KNewbieTeachManager.KNewbieTeach step)
	{
		mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(step - 1);

		GameObject focus = null;
		string[] desc = null;
		bool show = false;
		switch (step)
		{
			case KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Select:
				if (!KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Select))
				{
					return;
				}
				int taisuibiIndex = 0;
				// If several fire stones exist, the last one enumerated wins; with none, slot 0 is
				// focused.
				foreach (KeyValuePair<int, Treasure> pair in _treasureArr)
				{
					if (pair.Value.id == Treasure.STONE_FIRE)
					{
						taisuibiIndex = pair.Key;
					}
				}
				show = true;
				focus = GetInventoryGridArr(taisuibiIndex).gameObject;
				desc = new string[] { KMulLanguage.sGetText("S_TREASURE_GUIDE_1") };
				break;
			case KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Equip:
				focus = treasureInfo.btn0.gameObject;
				break;
			case KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Close:
				focus = btnCloseEvent.gameObject;
				break;
			case KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Select:
				if (_treasureEquipArr == null || _treasureEquipArr[0] == null)
				{
					return;
				}
				show = true;
				focus = fiveElement.btnArr[0].gameObject;
				desc = new string[] { "进阶奥义，提升奥义伤害和效果" };
				break;
		}

		mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(step, desc, focus, show);
	}
}

/// <summary>
/// Holds the common data of one treasure, read from the static treasure table row for its id.
/// </summary>
public class Treasure : InventoryTreasure
{
	/// <summary>
	/// Create dispatches ids 3 to 7 to TreasureAY subclasses, and sGetDesc uses the same 3 to 7
	/// range.
	/// </summary>
	public const int STIVE_SMALL = 0;
	public const int STIVE_MIDE = 1;
	public const int STIVE_HIGH = 2;
	public const int STONE_METAL = 3;
	public const int STONE_WOOD = 4;
	public const int STONE_WATER = 5;
	public const int STONE_FIRE = 6;
	public const int STONE_EARTH = 7;
	public const int ELITE_METAL = 8;
	public const int ELITE_WOOD = 9;
	public const int ELITE_WATER = 10;
	public const int ELITE_FIRE = 11;
	public const int ELITE_EARTH = 12;
	public const int ELITE_ALL = 13;

	public int exp;
	public int grade;
	public string name ;
	public int rare ;
	public int clip_start;
	public int clip_num ;
	public int player_rate;
	public int npc_rate ;
	public int base_exp;
	/// <summary>
	/// A bag slot when non-negative, or an equip position when negative.
	/// </summary>
	public int list_id;

	public Treasure(int id, int exp, int level, int grade)
		:base(id)
	{
		JsonData jd = KGameData.sJsData_Treasure[id];
		this.id = id;
		name = KMulLanguage.sGetTreasureAoYiName(id);
		rare = jd["rare"].toInt();
		clip_start = jd["clip_start"].toInt();
		clip_num = jd["clip_num"].toInt();
		player_rate = jd["player_rate"].toInt();
		npc_rate = jd["npc_rate"].toInt();
		base_exp = jd["base_exp"].toInt();

		this.level = level;
		this.exp = exp;
		this.grade = grade;
	}

	public static Treasure Create(int id)
	{
		return Create(id, 0, 0, 0);
	}

	/// <summary>
	/// Reads the type from "t_id"; list_id is assigned after construction because the constructors
	/// do not take it.
	/// </summary>
	public static Treasure Create(JsonData data)
	{
		Treasure trea = Create(
			data["t_id"].toInt(),
			data["exp"].toInt(),
			data["level"].toInt(),
			data["grade"].toInt()
		);

		trea.list_id = data["list_id"].toInt();

		return trea;
	}

	/// <summary>
	/// Any id outside 3 to 7 becomes a plain Treasure without the grade and level data.
	/// </summary>
	public static Treasure Create(int id, int exp, int level, int grade)
	{
		Treasure ret = null;
		switch (id)
		{
			case STONE_METAL:
				ret = new TreasureAYMetal(id, exp, level, grade);
				break;
			case STONE_WOOD:
				ret = new TreasureAYWood(id, exp, level, grade);
				break;
			case STONE_WATER:
				ret = new TreasureAYWater(id, exp, level, grade);
				break;
			case STONE_FIRE:
				ret = new TreasureAYFire(id, exp, level, grade);
				break;
			case STONE_EARTH:
				ret = new TreasureAYEarth(id, exp, level, grade);
				break;
			default:
				ret = new Treasure(id, exp, level, grade);
				break;
		}
		return ret;
	}

	public virtual int GetProvideExp()
	{
		return base_exp;
	}

	public virtual string GetName()
	{
		return name;
	}

	/// <summary>
	/// For example, clip_start 100 with relative id 2 gives clip 102.
	/// </summary>
	public int GetClipID(int relatClipId)
	{
		return clip_start + relatClipId;
	}

	public static int sGetClipNum(int id)
	{
		return KGameData.sJsData_Treasure[id]["clip_num"].toInt();
	}

	public static string sGetName(int id)
	{
		return KMulLanguage.sGetTreasureAoYiName(id);
	}

	public virtual string GetDesc()
	{
		string ret = KMulLanguage.sGetTreasureAoYiDesc(id) + "\n";
		return ret;
	}

	/// <summary>
	/// For ids 3 to 7 it builds a grade-0 TreasureAY, so no subclass constructor runs, and appends
	/// the grade-0 advance text.
	/// </summary>
	public static string sGetDesc(int id)
	{
		string ret = KMulLanguage.sGetTreasureAoYiDesc(id) + "\n";
		if(id >= STONE_METAL && id <= STONE_EARTH)
		{
			TreasureAY temp = new TreasureAY(id);
			ret += "\n" + temp.GetAdvanceDesc(temp.grade);
		}
		return ret;
	}

	/// <summary>
	/// For example, 50 added exp at a rate of 3 costs 150.
	/// </summary>
	public static int sGetMoneyCost(int addExp)
	{
		return addExp * KGameData.sJsObjData_GameStaticValues["TREASURE_INC_MONEY_RATE"].toInt();
	}
}

/// <summary>
/// Adds level, exp and grade data from the treasure, level and grade tables, plus buff and effect
/// hooks for battle.
/// </summary>
public class TreasureAY : Treasure, ISkillFXGetID, ISkillCreateBuff
{
	public int buff_id = -1;

	public int needExp;
	public int totalExp;

	public int level_data_base;
	public int level_data_inc;
	public int level_max;
	public int level_max_real;

	public int gradeMax;
	public string grade_materials;
	public string grade_data;
	public string grade_info;
	public int att_plus;
	public JsonData gradeJsonArr;

	public TreasureAY(int id)
		:this(id, 0, 0, 0)
	{

	}

	/// <summary>
	/// Order matters here. gradeMax must be set before GetLevelMaxNowGrade, which calls IsGradeMax,
	/// and level_max must be set before GetNeedExp, which compares against it.
	/// </summary>
	public TreasureAY(int id, int exp, int level, int grade)
		:base(id, exp, level, grade)
	{
		JsonData jd = KGameData.sJsData_Treasure[id];
		level_data_base = jd["level_data_base"].toInt();
		level_data_inc = jd["level_data_inc"].toInt();
		level_max_real = jd["level_max"].toInt();
		gradeJsonArr = jd["grade"];
		gradeMax = gradeJsonArr.Count - 1;
		level_max = GetLevelMaxNowGrade();
		totalExp = KGameData.sJsData_Treasure_Level[level]["total_exp"].toInt();
		needExp = GetNeedExp(level);
		att_plus = gradeJsonArr[grade]["att_plus"].toInt();
	}

	/// <summary>
	/// Reads the next grade's cost and returns 0 when already at the top grade.
	/// </summary>
	public int GetAdvanceNeedMoney()
	{
		int ng = grade + 1;
		if (ng > gradeMax)
		{
			return 0;
		}
		return KGameData.sJsData_Treasure_Grade[ng]["need_money"].toInt();
	}

	public bool IsGradeMax()
	{
		return grade >= gradeMax;
	}

	public bool IsLevelMax()
	{
		return level >= level_max;
	}

	public bool IsLevelMaxReal()
	{
		return level >= level_max_real;
	}

	/// <summary>
	/// Below the top grade the cap is the next grade's level_limit. For example, grade 1 uses row 2
	/// of the grade table, and the top grade uses the table's own level_max.
	/// </summary>
	public int GetLevelMaxNowGrade()
	{
		if (IsGradeMax())
		{
			return level_max_real;
		}
		return sGetAdvanceNeedLevel(grade + 1);
	}

	/// <summary>
	/// The exp needed to go from lvl to lvl + 1 comes from row lvl + 1. At or past the cap, a large
	/// constant is returned instead.
	/// </summary>
	public int GetNeedExp(int lvl)
	{
		if (lvl >= level_max)
		{
			return 999999;
		}
		return KGameData.sJsData_Treasure_Level[lvl + 1]["need_exp"].toInt();
	}

	/// <summary>
	/// Trace with exp 30, addExp 100, level 2, need(2) = 50, need(3) = 60 and need(4) = 100: 130
	/// becomes 80 at level 3, then 20 at level 4, then stops, returning 2. The loop also stops at
	/// level_max.
	/// </summary>
	public int GetAddLevel(int addExp)
	{
		int a_exp = exp + addExp;
		int nLvl = level;
		int need_exp = GetNeedExp(nLvl);
		while (a_exp >= need_exp)
		{
			a_exp -= need_exp;
			nLvl += 1;
			if (nLvl >= level_max)
			{
				break;
			}
			need_exp = GetNeedExp(nLvl);
		}
		return nLvl - level;
	}

	/// <summary>
	/// Compares the character level with the level limit of the next grade.
	/// </summary>
	public bool CanAdvance(int char_level)
	{
		return char_level >= sGetAdvanceNeedLevel(grade + 1);
	}

	public override string GetName()
	{
		return name + KGameDefine.LABEL_COLOR_YELLOW +"+" + grade;
	}

	public override string GetDesc()
	{
		return base.GetDesc() + "\n" + KMulLanguage.sGetText("S_TREASURE_EFFECT") + ":\n" + GetAdvanceDesc(grade);
	}

	/// <summary>
	/// Shown 1-based, so level 0 with level_max 9 reads "1/10".
	/// </summary>
	public string GetLevelDesc()
	{
		return string.Empty + (level + 1) + "/" + (level_max + 1);
	}

	public string GetGradeDesc()
	{
		return "+" + grade + "/" + "+" + gradeMax;
	}

	/// <summary>
	/// At the level cap this shows "-", so the ternary's empty branch only applies if level exceeds
	/// level_max without being at the cap.
	/// </summary>
	public string GetExpDesc()
	{
		if (IsLevelMax())
		{
			return "-";
		}
		return string.Empty + exp + (level < level_max ? "/" + needExp : string.Empty);
	}

	public int GetDamage()
	{
		return att_plus;
	}

	public int GetDamageMax()
	{
		return gradeJsonArr[gradeMax]["att_plus"].toInt();
	}

	/// <summary>
	/// Includes the total exp already spent to reach this level plus current exp, so feeding a
	/// levelled treasure passes its progress on.
	/// </summary>
	public override int GetProvideExp()
	{
		return base_exp + totalExp + exp;
	}

	/// <summary>
	/// Parses the current grade's comma-separated "data" string into integers; the subclasses read
	/// element 0.
	/// </summary>
	public int[] GetGradeDataArr()
	{
		return SKUtils.Explode(
			",", gradeJsonArr[grade]["data"].toString());
	}

	public string GetDamageDesc()
	{
		return KGameDefine.LABEL_COLOR_BLUE +
			KMulLanguage.sGetText("S_TREASURE_DAMAGE") +
			" +" + GetDamage() + "%[-]";
	}

	public string GetDamageMaxDesc()
	{
		return
			KGameDefine.LABEL_COLOR_YELLOW +
			KMulLanguage.sGetText("S_LEVEL_MAX") +
			" " + KGameDefine.LABEL_COLOR_BLUE +
			KMulLanguage.sGetText("S_TREASURE_DAMAGE") +
			" +" + GetDamageMax() + "%[-]";
	}

	/// <summary>
	/// Returns an empty string for a grade beyond the table, so callers can ask for grade + 1 at
	/// the top grade.
	/// </summary>
	public string GetAdvanceDesc(int _grade)
	{
		if (_grade > gradeMax)
		{
			return string.Empty;
		}
		string grade_data_temp = gradeJsonArr[_grade]["data"].toString();
		string grade_info_temp = gradeJsonArr[_grade]["info"].toString();
		int[] data = SKUtils.Explode(",", grade_data_temp);

		string infoStr = KGameDefine.LABEL_COLOR_BLUE +
			KMulLanguage.sGetText("S_TREASURE_DAMAGE")
			+ " +" + gradeJsonArr[_grade]["att_plus"].toInt() + "%[-]\n"
			+ KGameDefine.LABEL_COLOR_YELLOW +
			SKUtils.StringCombine(grade_info_temp, data) + "[-]";
		return infoStr;
	}

	/// <summary>
	/// Parses the next grade's materials with ";" between entries and "," inside each. Returns null
	/// at the top grade.
	/// </summary>
	public int[][] GetAdvanceMaterial()
	{
		int[][] mate = null;
		if (grade < gradeMax)
		{
			string ms = gradeJsonArr[grade + 1]["materials"].toString();
			mate = SKUtils.ExplodeEx(
				";", ",", ms);
		}
		return mate;
	}

	/// <summary>
	/// Defaults are used by types that do not override them; the fire, earth and metal subclasses
	/// set buff_id in their constructors.
	/// </summary>
	public virtual int GetBuffID()
	{
		return buff_id;
	}
	public virtual SKBuff CreateBuff()
	{
		return null;
	}
	public virtual int GetFXID()
	{
		return -1;
	}

	public virtual int GetFXBuffID()
	{
		return buff_id;
	}

	/// <summary>
	/// A grade past the end of the table returns a large constant, which CanAdvance then compares
	/// the character level against.
	/// </summary>
	public static int sGetAdvanceNeedLevel(int grade)
	{
		if (grade >= KGameData.sJsData_Treasure_Grade.Count)
		{
			return 999999;
		}
		return KGameData.sJsData_Treasure_Grade[grade]["level_limit"].toInt();
	}
}

public class TreasureAYFire : TreasureAY
{
	int damageRate;

	public TreasureAYFire(int id, int exp, int level, int grade)
		:base(id, exp, level, grade)
	{
		// The first grade data value becomes the damage rate handed to the buff.
		int[] data = GetGradeDataArr();
		damageRate = data[0];
		buff_id = 0;
	}

	public override SKBuff CreateBuff()
	{
		return new SKBuffDianRan(buff_id, damageRate);
	}

	public override int GetFXID()
	{
		return 44;
	}
}

public class TreasureAYEarth : TreasureAY
{
	int buff_time;

	public TreasureAYEarth(int id, int exp, int level, int grade)
		:base(id, exp, level, grade)
	{
		// The first grade data value is converted to a time before being stored.
		int[] data = GetGradeDataArr();
		buff_time = SKGameDefine.sConvertToTime(data[0]);
		buff_id = 2;
	}

	public override SKBuff CreateBuff()
	{
		return new SKBuffYunXuan(buff_id, buff_time);
	}

	public override int GetFXID()
	{
		return 45;
	}
}

public class TreasureAYMetal : TreasureAY
{
	int buff_time;

	public TreasureAYMetal(int id, int exp, int level, int grade)
		:base(id, exp, level, grade)
	{
		// Same conversion of the first grade data value as in the earth type.
		int[] data = GetGradeDataArr();
		buff_time = SKGameDefine.sConvertToTime(data[0]);
		buff_id = 20;
	}

	public override SKBuff CreateBuff()
	{
		return new SKBuffFengZhouShu(buff_id, buff_time);
	}

	public override int GetFXID()
	{
		return 41;
	}
}

public class TreasureAYWater : TreasureAY
{
	int clear_num;

	public TreasureAYWater(int id, int exp, int level, int grade)
		:base(id, exp, level, grade)
	{
		// At the top grade a fixed count is used and the grade data is not read.
		if (IsGradeMax())
		{
			clear_num = 99;
		}
		else
		{
			int[] data = GetGradeDataArr();
			clear_num = data[0];
		}
	}

	/// <summary>
	/// Removes up to clear_num buffs. Each pick draws rnd: its parity chooses a side when both
	/// lists are non-empty, and rnd % count chooses the id. ret[0] holds own debuffs and ret[1] the
	/// opponent's buffs. Example: self [3,7], op [5], rnd 14 removes self 3, and rnd 9 then removes
	/// op 5.
	/// </summary>
	public List<int>[] GetRemoveListArr(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList, KUtil.KRandom rand)
	{
		List<int>[] ret = new List<int>[2];
		ret[0] = new List<int>();
		ret[1] = new List<int>();

		List<int> self_canRemoveList = GetCanRemoveIDList(selfBuffList, true);
		List<int> op_canRemoveList = GetCanRemoveIDList(opBuffList, false);

		for (int i = clear_num; i > 0; --i)
		{
			if (self_canRemoveList.Count == 0 && op_canRemoveList.Count == 0)
			{
				break;
			}
			int rnd = rand.GetRand(1000);
			bool isSelfRemove = rnd % 2 == 0;
			if (self_canRemoveList.Count == 0)
			{
				isSelfRemove = false;
			}
			else if (op_canRemoveList.Count == 0)
			{
				isSelfRemove = true;
			}
			if (isSelfRemove)
			{
				int r_id = self_canRemoveList[rnd % self_canRemoveList.Count];
				ret[0].Add(r_id);
				self_canRemoveList.Remove(r_id);
			}
			else
			{
				int r_id = op_canRemoveList[rnd % op_canRemoveList.Count];
				ret[1].Add(r_id);
				op_canRemoveList.Remove(r_id);
			}
		}
		return ret;
	}

	/// <summary>
	/// For own buffs it keeps removable debuffs; for the opponent it keeps removable non-debuffs.
	/// Sorting makes the picks depend only on ids and the random stream, not on dictionary order.
	/// </summary>
	private List<int> GetCanRemoveIDList(Dictionary<int, SKBuff> dict, bool isSelf)
	{
		List<int> removeList = new List<int>();
		if (dict.Count == 0)
		{
			return removeList;
		}
		foreach (KeyValuePair<int, SKBuff> pair in dict)
		{
			if (isSelf)
			{
				if (pair.Value.isDebuff && pair.Value.canRemove)
				{
					removeList.Add(pair.Key);
				}
			}
			else
			{
				if (!pair.Value.isDebuff && pair.Value.canRemove)
				{
					removeList.Add(pair.Key);
				}
			}
		}
		removeList.Sort();
		return removeList;
	}

	public override int GetFXID()
	{
		return 43;
	}
}

public class TreasureAYWood : TreasureAY
{
	int upRate;

	public TreasureAYWood(int id, int exp, int level, int grade)
		:base(id, exp, level, grade)
	{
		int[] data = GetGradeDataArr();
		upRate = data[0];
	}

	/// <summary>
	/// Integer percentage with truncation, so max 250 at upRate 20 gives 50, and 99 at 20 gives 19.
	/// </summary>
	public int GetDataUpNum(int max)
	{
		return max * upRate / 100;
	}

	public override int GetFXID()
	{
		return 42;
	}
}
