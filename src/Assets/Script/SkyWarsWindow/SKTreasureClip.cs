/*
 * Drives the treasure panel, which requests the treasure list from the server and lays the
 * treasures out in instantiated groups of INVENT_GROUP_NUM grid cells. Selecting a treasure shows
 * its clips around the treasure sprite. A clip with a zero count can be opened in the battle
 * panel, and a treasure whose clips all have positive counts can be sent for combining. Selection
 * state lives in last_slot_id, _treasureArr and _treaClipDict (keyed by treasure id), while
 * Sky_Caches.treasureCache keeps the selected slot, the battle clip and the safe time across
 * reopening. Init must run before OpenPanel, and ResetAll tears everything down, including the
 * cache. Newbie guide steps are triggered at several points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LitJson;

public class SKTreasureClip : MonoBehaviour,KSubPanelBase {

	/// <summary>
	/// Slot ids map to group slot/12 and cell slot%12 inside that group.
	/// </summary>
	public const int INVENT_GROUP_NUM = 12;

	public KConnectPanel mConnectPanel;
	private CommCallback mCloseCallback;

	public SKTreasureBattle treasureBattle;
	
	public UISprite treaSprite;
	public UIEventListener btnCloseEvent;
	public UIButton btnToAy;
	public UIButton btnCombine;
	public UIButton btnSafe;
	public UILabel labelTreaName;
	public UIEventListener btnTreasure;
	public UILabel labelSafeTime;
	
	private int _buySafeGoldCost;
	
	public ParticleSystem fxHeCheng;

	public UIDraggablePanel inventPanel;
	public UIGrid uiGrid;
	private GameObject[] _inventGroupArr;
	public InventoryGrid[] clipGridArr;

	public GotInvenInfoScript inventInfo;
	
	/// <summary>
	/// -1 means nothing is selected; InitInventoryGridArr resets it.
	/// </summary>
	private int last_slot_id;
	private InventoryGrid[][] _inventGridArr;
	private Treasure[] _treasureArr;
	/// <summary>
	/// Keyed by treasure id, so a list with the same t_id twice throws on Add.
	/// </summary>
	private Dictionary<int,List<InventoryClip>> _treaClipDict;
	
	public UILabel[] labelMulLanguageArr;
	
	public void InitMulLanguage()
	{
		// Order must match labelMulLanguageArr; "S_TREASURE_ROB" fills two labels.
		string[] mulStrIndexArr = {
			"S_TREASURE_ROB", 
			"S_TREASURE_ROB_LIST", 
			"S_TREASURE_AY",
			"S_COMBINE", 
			"S_TREASURE_ROB", 
			"S_REFRESH", 
			"S_TREASURE_ROB_COUNT", 
			"S_TREASURE_ROB_EXPLAIN", 
		};

		KMulLanguage.sSetLabelText(labelMulLanguageArr,mulStrIndexArr);
	}
	
	
	public static SKTreasureClip CreateAndInit(KConnectPanel connectPanel,Transform parent){
		GameObject go = Instantiate(Resources.Load("SKY/TreasureClipMain")) as GameObject;
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		
		SKTreasureClip treaClip = go.GetComponent<SKTreasureClip>();
		treaClip.Init(connectPanel);
		
		return treaClip;
	}
	
	public void Init(KConnectPanel connectPanel){
		// Init wires handlers only once; later calls with another panel are ignored.
		if (mConnectPanel == null) {
			mConnectPanel = connectPanel;
			btnCloseEvent.onClick = BtnCloseEvent;
			UIEventListener.Get(btnCombine.gameObject).onClick = BtnCombineEvent;
			UIEventListener.Get(btnSafe.gameObject).onClick = BtnSafeEvent;
			btnTreasure.onClick = OnClickTreasuerExplainCallback;
			_buySafeGoldCost = KGameData.sJsObjData_GameStaticValues["TREASURE_SAFE_COST"].toInt();
			inventInfo = mConnectPanel.mGotInvenInfo;
			
			InitMulLanguage ();
		}
	}
	
	public void InitBtnTreaCallEvent(UIEventListener.VoidDelegate BtnTreaEvent){
		UIEventListener.Get(btnToAy.gameObject).onClick = BtnTreaEvent;
	}
	
	void  BtnCloseEvent (GameObject msObj)
	{
		ClosePanel();
	}
	
	void BtnCombineEvent(GameObject gObj){
		// Combining requires every clip of the selected treasure to have a positive count; the
		// effect plays right away, before the server replies.
		if (IsTreasureFinished(last_slot_id)) {
			ConnectTreasureCombine(last_slot_id);
			fxHeCheng.Simulate(0, true);
			fxHeCheng.Play(true);
		}else {
			mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TREASURE_INFO_0"));
		}
	}
	
	private void BtnSafeEvent(GameObject gObj){
		// Gold is checked locally before the confirmation opens; the purchase request is sent from
		// BuySafeMessageCallback once confirmed.
		if (ValvaVio_Caches.sCharData.mGold < _buySafeGoldCost) {
			mConnectPanel.messageDialog.ShowLackGold();
			return;
		}
		string str = KMulLanguage.sGetText("S_TREASURE_BUE_SAFE") + KGameDefine.LABEL_COLOR_GOLD + _buySafeGoldCost + KGameDefine.GOLD_NAME;
		mConnectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.TREASURE_CLIP_SAFE,str,BuySafeMessageCallback);
	}
	
	public void OpenPanel(CommCallback closeCallback){
		
		// The panel becomes visible only when the reply contains a list.
		mConnectPanel.Connect(NetAction.GET_TREASURE_CLIP_LIST,null,NetCallback_GetClipList);
		mCloseCallback = closeCallback;
	}
	
	public void ClosePanel(){
		// Clearing the cache too means a later open does not restore the old selection or battle.
		ResetAll();
		gameObject.SetActive(false);
	}
	
	private void NetCallback_GetClipList(JsonData data){
		// The list and safe_time are handled independently, so a reply may update the safe time
		// without showing the panel.
		if (data.Contains("list")) {
			gameObject.SetActive(true);
			InitTreasureClips(data["list"]);
			OpenSavedPanel();
		}
		if(data.Contains("safe_time")){
			InitSafeTime(data["safe_time"].toInt());
		}
	}
	
	public void OpenSavedPanel(){
		//加载saved
		int slot_id = Sky_Caches.treasureCache.GetSlotID();
		
		if(slot_id != -1){
			SelectedInventroyGrid(slot_id);
			// Scrolls one group width per group, e.g. slot 13 gives g = 1 and a shift of -350.
			if (slot_id >= INVENT_GROUP_NUM) {
				int g = slot_id / INVENT_GROUP_NUM;
				inventPanel.MoveRelative(new Vector3(- 350 * g, 0, 0));
			}
			int clip_id =  Sky_Caches.treasureCache.GetBattleClipID();
			if( clip_id  != -1){
				OpenBattlePanel(clip_id );
			}
			// Guide steps start only when the restored slot is the first one.
			if(slot_id == 0){
				StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Select);
				StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Combine);
			}
		}
	}
	
	private void InitTreasureClips(JsonData data){
		
		int group_num = data.Count;
		
		// Runs even for an empty list, so at least one empty group exists.
		InitInventoryGridArr(group_num);
		
		if (group_num <= 0) {
			return;
		}
		
		_treasureArr = new Treasure[group_num];
		_treaClipDict = new Dictionary<int,List<InventoryClip>> ();
		for (int i = 0; i < group_num; i++) {
			
			int t_id = data[i]["t_id"].toInt();
			Treasure tre = Treasure.Create(t_id) ;
			tre.slot_id = i;
			
			List<InventoryClip> clipList = new List<InventoryClip> ();
			for (int j = 0; j < tre.clip_num; j++) {
				// Clip j's count comes from key "clip_j", e.g. "clip_0", "clip_1".
				InventoryClip inventClip = new InventoryClip(tre.GetClipID(j),data[i]["clip_"+j].toInt());
				clipList.Add(inventClip);
			}
			
			_treasureArr[i] = tre;
			_treaClipDict.Add (t_id,clipList);
			
			GetInventoryGridArr(i).InitGrid(tre,OnClikTreasureCallBack);
			
		}
		
	}

	//调用的时候,需要判断index是否正确
	public InventoryGrid GetInventoryGridArr(int slot_id){
		
		// Example: slot 25 resolves to group 2, cell 1.
		return _inventGridArr[slot_id/INVENT_GROUP_NUM][slot_id%INVENT_GROUP_NUM];
	}

	public void InitInventoryGridArr(int len){
		// Rounds up and never drops below 1: len 0 gives 1, 12 gives 1, 13 gives 2.
		int g_num = Math.Max(1,len /INVENT_GROUP_NUM + (len%INVENT_GROUP_NUM>0?1:0));
		last_slot_id = -1;
		_inventGridArr = new InventoryGrid[g_num][];
		this._inventGroupArr = new GameObject[g_num];
		for (int k =0 ;k< g_num; k++){
			GameObject go =  GetInventoryGrid(k);
			_inventGridArr[k] = go.GetComponentsInChildren<InventoryGrid>();
			_inventGroupArr[k] = go;
		}	
	}

	public GameObject GetInventoryGrid(int id){
		GameObject grid = Instantiate(Resources.Load("SKY/InventGroup_base")) as GameObject;
		grid.transform.parent = uiGrid.gameObject.transform;
		grid.transform.localScale = Vector3.one;
		// Groups sit side by side along x, one cellWidth apart.
		grid.transform.localPosition = new Vector3(uiGrid.cellWidth * id, 0, 0);
		return grid;
	}

	public void ResetAll(){
		if (_inventGroupArr != null && _inventGroupArr.Length > 0) {
			for (int i = 0; i < _inventGroupArr.Length; i++) {
				Destroy(_inventGroupArr[i]);
			}
			_inventGroupArr = null;
		}
		// Null arrays make SelectedInventroyGrid and IsTreasureFinished treat the panel as empty.
		_inventGridArr = null;
		_treasureArr = null;
		_treaClipDict = null;
		Sky_Caches.treasureCache.ClearAll();
	}
	
	public void ShowTreasureClip(int t_id){
		treaSprite.gameObject.SetActive(true);
		// The sprite name is the treasure id as text.
		treaSprite.spriteName = "" + t_id;
		treaSprite.MakePixelPerfect();
		
		List<InventoryClip> clipList = _treaClipDict[t_id];
		int clipNum = clipList.Count;

		float  [,] a;

		// The layout table follows the clip count; any count other than 4, 5 or 6 uses the
		// three-point table.
		if(clipNum == 6) a=CLIP_NUM_6;
		else if(clipNum == 5) a=CLIP_NUM_5;
		else if(clipNum == 4) a=CLIP_NUM_4;
		else a=CLIP_NUM_3;
		
		int k = 0;
		for (; k < clipNum; k++)
		{
			clipGridArr[k].gameObject.SetActive(true);
			clipGridArr[k].gameObject.transform.localPosition = new Vector3(a[k,0],a[k,1],0);
			clipGridArr[k].InitGrid(clipList[k],OnCliKTreasureClipCallBack);
			// Clips the player has none of are greyed out and marked selected.
			if (clipList[k].num == 0)
			{
				clipGridArr[k].SetColor(new Color(0.5f,0.5f,0.5f));
				clipGridArr[k].SetSelected(true);
			}else 
			{
				clipGridArr[k].SetColor(Color.white);
				clipGridArr[k].SetSelected(false);
			}
		}
		// Hides clip cells beyond this treasure's clip count.
		for (; k < this.clipGridArr.Length; k++)
		{
			clipGridArr[k].gameObject.SetActive(false);
		}
	}
	
	//显示寻宝 碎片信息
	public void OnClikTreasureCallBack(InventoryBase invent){
		SelectedInventroyGrid(invent.slot_id);
		//新手指南
		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Select_Clip);
	}
	
	public void OnClickTreasuerExplainCallback(GameObject gObj){
		if (_treasureArr != null) {
			inventInfo.SetInvenInfo(_treasureArr[last_slot_id]);
		}
	}
	
	public void OnCliKTreasureClipCallBack(InventoryBase invent){
		// A missing clip opens its info with an OK button labelled for robbing, which leads to the
		// battle panel; an owned clip only shows its info.
		if (invent.num == 0) {
			inventInfo.SetInvenInfoWithCallBack(invent,OnClikClipOKCallBack);
			inventInfo.InitBtnOK(KMulLanguage.sGetText("S_TREASURE_ROB_CLIP"));
			StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Rob_Clip);
		}else {
			inventInfo.SetInvenInfo(invent);
		}
	}
	
	public void OnClikClipOKCallBack(InventoryBase invent){
		//battle
		OpenBattlePanel(invent.id);
	}
	
	//寻宝的界面
	public  void OpenBattlePanel(int clip_id){
		treasureBattle.Init(mConnectPanel,clip_id);
		treasureBattle.OpenPanel(null);
		
		// Saved so OpenSavedPanel can reopen the battle after the panel is rebuilt.
		Sky_Caches.treasureCache.SetBattleClipID(clip_id);
	}
	
	public void SelectedInventroyGrid(int id){
		
		// With no treasures loaded, it clears the display instead of selecting.
		if (_treasureArr == null) {
			ClearSelectedInventroyGrid();
			return;
		}
		
		// Only one grid cell stays highlighted.
		if (last_slot_id != -1) {
			GetInventoryGridArr(last_slot_id).SetSelected(false);
		}
		last_slot_id = id;
		GetInventoryGridArr(id).SetSelected(true);
		ShowTreasureClip(_treasureArr[id].id);
		
		labelTreaName.text = _treasureArr[id].name;

		Sky_Caches.treasureCache.SetSlotID(id);
	}
	
	public void ClearSelectedInventroyGrid(){
		labelTreaName.text = string.Empty;
		treaSprite.gameObject.SetActive(false);
		for (int i = 0; i < this.clipGridArr.Length; i++)
		{
			clipGridArr[i].gameObject.SetActive(false);
		}
	}
	
	public bool IsTreasureFinished(int slot_id){
		// A treasure with no clips counts as finished, since the loop never runs.
		if (slot_id  == -1 || _treasureArr == null) {
			return false;
		}
		
		int t_id = _treasureArr[slot_id].id;

		List<InventoryClip> clips= _treaClipDict[t_id];

		bool isTreasureFinishd = true;		
		for (int i = 0; i < clips.Count; i++) {
			if(clips[i].num <= 0){
				isTreasureFinishd = false;
				break;
			}
		}
		return isTreasureFinishd;
	}
	
	public void ConnectTreasureCombine(int slot_id){
		SimpleJSON.JSONClass jsData = new SimpleJSON.JSONClass(); 
		jsData["t_id"].AsInt = _treasureArr[slot_id].id;
		
		// The request body is just the treasure id as JSON.
		mConnectPanel.ConnectWithStr(NetAction.TREASURE_CLIP_COMBINE,jsData.ToJsonString(),NetCallBack_CombineClip);
	}
	
	public void NetCallBack_CombineClip(JsonData data){

		// The info is shown from the treasure array before the reply rebuilds the list.
		inventInfo.SetInvenInfo(_treasureArr[last_slot_id]);
		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_TreasureClip_CloseExplain);

		if (data.Contains("list")) {
			// A returned list rebuilds the whole panel through the same path as opening.
			ResetAll();
			NetCallback_GetClipList (data);
		}

		if(data.Contains("t_id")){
			int t_id = data["t_id"].toInt();
		}
	}
	
	private void BuySafeMessageCallback(){		
		mConnectPanel.Connect(NetAction.TREASURE_CLIP_SAFE_BUY,null,NCDCallback_BuySafe);
	}
	
	private void CloseCallback(){
		
	}
	
	private void NCDCallback_BuySafe(JsonData jsonData){
		
		
		// The reply updates the character data, and the purchase is reported with the gold cost.
		mConnectPanel.GetPayConfirmPanel().Close();
		
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		
		Umeng.GA.Buy(KGameDefine.UM_BUY_SIGN,1,_buySafeGoldCost);
		
		if(jsonData.Contains("safe_time")){
			InitSafeTime(jsonData["safe_time"].toInt());
		}
	}
	
	public void InitSafeTime(int time){
		// The shared cache value is what SKTreasureBattlePlayer checks before robbing another
		// player.
		Sky_Caches.treasureCache.saftTime = time;
	}
	
	public void UpdateSafeTime(){
		//不能为负值
		int restTime = Math.Max (0,Sky_Caches.treasureCache.saftTime - XSGameUtil.sGetNowTimestamp());
		labelSafeTime.text=KUtil.sParseTimeSeconds(restTime,KUtil.PaseTSFormat.Colon);
	}
	
	void Update(){
		UpdateSafeTime();
	}
	
	public void StartNewGuide( KNewbieTeachManager.KNewbieTeach step ){
		//被覆盖的提示去掉
		mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(step - 1);
		
		GameObject float_focus = null;
		string[] values = null;
		bool showArrow = false;
		switch (step) {
			case KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Select:
				// The select guide needs the first treasure to have id 13 and be unfinished; the
				// combine guide below needs it finished.
				if (this._treasureArr == null ||this._treasureArr[0].id != 13
						|| IsTreasureFinished(0)) {
					return;
				}
				showArrow = true;
				float_focus=_inventGridArr[0][0].gameObject;
				values = new string [] {KMulLanguage.sGetText("S_TREASURE_INFO_1")};
				break;
			case KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Select_Clip:
				float_focus=clipGridArr[4].gameObject;
				break;
			case KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Rob_Clip:
				float_focus=inventInfo.btnOK.gameObject;
				break;
			case KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Combine:
				if (this._treasureArr == null ||this._treasureArr[0].id != 13
						|| !IsTreasureFinished(0)) {
					return;
				}
				float_focus=btnCombine.gameObject;
				break;
			case KNewbieTeachManager.KNewbieTeach.New_TreasureClip_CloseExplain:
				// Finds the info close button by child path and replaces its click with
				// OnClickCloseInfo, which chains to the jump guide.
				float_focus=inventInfo.frame.transform.FindChild("Undraggable").FindChild("CloseButton").gameObject;
				UIEventListener.Get(float_focus).onClick = OnClickCloseInfo;
				break;
			case KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Jump_AY:
				float_focus=btnToAy.gameObject;
				break;
			default:
					break;
		}
		// Text and arrow are only set for the select step; other steps pass null and false.
		mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(step, values, float_focus, showArrow);
	}
	
	/// <summary>
	/// Each row is the local x,y position of clip k around the treasure sprite.
	/// </summary>
	public float[,] CLIP_NUM_6 = {
				{0, 160}, {140, 90}, {140, -90},
				{0, -160}, {-140, -90}, {-140, 90},
			};

	public float[,] CLIP_NUM_5 = {
				{0, 160}, {140, 45},  {90, -120},
				{-90, -120}, {-140, 45},
			};
	public float[,] CLIP_NUM_4 = {
				{120, 100}, {120, -100},
				{-120, -100}, {-120, 100},
			};
	public float[,] CLIP_NUM_3 = {
				{0, 160}, {140, -90}, {-140, -90},
			};
	
	public void OnClickCloseInfo(GameObject gObj){
		// Starts the next guide step before closing the info.
		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Jump_AY);
		inventInfo.GotInvenInfoClose(gObj);
	}
}
