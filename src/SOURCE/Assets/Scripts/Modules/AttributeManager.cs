/*
 * Switches the player between module windows tracked by WindowStatus. EnterWindow and its helpers
 * check a level limit read from KGameData static values. On first use they instantiate the window
 * prefab from Resources, register its window object in _windowList, call the module's enter method
 * and record nowWindowStatus. ChangeWindowStatus hides every registered window, toggles the black
 * mask and raises isWindowInit, so the next Update runs InitWindow. InitWindow re-initialises the
 * module for nowWindowStatus and sets the static StageInput.status. Entering WINDOW_NONE also
 * fires the close callback saved by the callback overloads.
 */
using UnityEngine;
using System.Collections;

public class AttributeManager : MonoBehaviour {
	/// <summary>
	/// Values 3 to 12 all share one equipment window and script; WINDOW_NONE has no case in
	/// InitWindow, so it initialises nothing there.
	/// </summary>
	public enum WindowStatus {
		WINDOW_NONE					= 0,
		
		WINDOW_ATTRIBUTE			= 1,//属性
		WINDOW_INVENTORY			= 2,//包裹
		WINDOW_EQUIP_AVATOR			= 3,//衣服
		WINDOW_EQUIP_HELMET			= 4,//头
		WINDOW_EQUIP_WEAPON			= 5,//武器1
		WINDOW_EQUIP_HAND			= 6,//武器2
		WINDOW_EQUIP_WAIST			= 7,//腰带
		WINDOW_EQUIP_ACCESSORY		= 8,//项链
		WINDOW_EQUIP_ARMOR			= 9,//盔甲
		WINDOW_EQUIP_RING			= 10,//戒指
		WINDOW_EQUIP_BOOT			= 11,//鞋子
		WINDOW_EQUIP_PET			= 12,//宠物
		WINDOW_SKILL				= 13,//技能
		// 1v1竞技场
		WINDOW_ARENA				= 14,
		// 锻造	
		WINDOW_FORGE				= 15,
		// 佣兵系统		
		WINDOW_MERCENARY			= 16,
		// 转换系统		
		WINDOW_TRANSLATE			= 17,
		// 宠物系统		
		WINDOW_PET					= 18,
		// 修炼系统		
		WINDOW_TRAINING				= 19,
		// 月卡系统		
		WINDOW_MONTH				= 20,
		// 阿拉德乱斗系统
		WINDOW_AC_BATTLE			= 21,
	}
	
	/// <summary>
	/// Read by InitWindow to choose which module to re-initialise; written by ChangeWindowStatus,
	/// by EnterForgeWindow and EnterTranslateWindow, and at the end of EnterWindow unless a level
	/// check returns early.
	/// </summary>
	public WindowStatus nowWindowStatus;
	
	// 点击空白到 界面收回
	[HideInInspector]
	public WindowStatus preWindowStatus;
	
	/// <summary>
	/// Shown by ChangeWindowStatus for any status except WINDOW_NONE.
	/// </summary>
	public GameObject	blackMask;
	
	/// <summary>
	/// Starts true, so the first Update runs InitWindow with the Inspector value of
	/// nowWindowStatus; ChangeWindowStatus raises it again and InitWindow clears it, giving one
	/// initialisation per change.
	/// </summary>
	public bool isWindowInit = true;
	
	public KConnectPanel connectPanel;
	public KCharInfoPanelManager charInfoPanelManager;
	
	/// <summary>
	/// Only tested for null: when assigned, InitWindow writes the static StageInput.status.
	/// </summary>
	public StageInput stageInput;
	
	/// <summary>
	/// Set from the Inspector together with _forgeScript; Awake calls InitModule on both, so both
	/// must be assigned before the scene starts. The other module scripts start empty and are
	/// created when first entered.
	/// </summary>
	public AttributeScript _attributeScript;
	private EquipScript _equipScript;
	private SkillScript _skillScript;
	
	private ArenaScript _arenaScript;
	public ForgeScript _forgeScript;
	private MercenaryScript _mercenaryScript;
	private TranslateScript _translateScript;
	private PetScript _petScript;
	private TrainingScript _trainingScript;
	private MonthlyGoldScript _monthGoldScript;
	private ACBattleScript _acBattleScript;
	
	/// <summary>
	/// Window GameObjects of every module created so far; ChangeWindowStatus casts each entry to
	/// GameObject, so only GameObjects may be added.
	/// </summary>
	private ArrayList _windowList;
	
	/// <summary>
	/// Saved by the callback overloads and kept until another callback replaces it; only
	/// EnterWindow(WINDOW_NONE) invokes it.
	/// </summary>
	private CommCallback _closeCallback;
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Awake runs before any Update, so both Inspector-assigned modules are wired to this manager
	/// and listed in _windowList before the first InitWindow or ChangeWindowStatus.
	/// </summary>
	void Awake()
	{
		_windowList = new ArrayList();
		
		_attributeScript.InitModule(this, connectPanel, charInfoPanelManager);
		_windowList.Add(_attributeScript._attributeWindow);
		
		_forgeScript.InitModule(this, connectPanel, charInfoPanelManager);
		_windowList.Add(_forgeScript._forgeWindow);
	}
	
	// Update is called once per frame
	void Update () {
		// Polled every frame, so a ChangeWindowStatus call takes effect on the next Update rather
		// than at once.
		if(isWindowInit == true)
		{
			InitWindow();
		}
	}
	
	void InitWindow()
	{
		// Cleared first, so one raise of the flag produces exactly one initialisation pass.
		isWindowInit = false;
		
		switch(nowWindowStatus)
		{
		case WindowStatus.WINDOW_ATTRIBUTE:
		case WindowStatus.WINDOW_INVENTORY:
			_attributeScript.AttributeInit();
			break;
		case WindowStatus.WINDOW_EQUIP_AVATOR:
		case WindowStatus.WINDOW_EQUIP_HELMET:
		case WindowStatus.WINDOW_EQUIP_WEAPON:
		case WindowStatus.WINDOW_EQUIP_HAND:
		case WindowStatus.WINDOW_EQUIP_WAIST:
		case WindowStatus.WINDOW_EQUIP_ACCESSORY:
		case WindowStatus.WINDOW_EQUIP_ARMOR:
		case WindowStatus.WINDOW_EQUIP_RING:
		case WindowStatus.WINDOW_EQUIP_BOOT:
		case WindowStatus.WINDOW_EQUIP_PET:
			// The equipment window may not exist yet when this runs, so it is loaded here the same
			// way EnterWindow loads it.
			if(_equipScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/EquipWindow") as GameObject;//扩展
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_equipScript=gameObj.GetComponent<EquipScript>();
				// Assigning parent keeps the world position and scale, so the local values are
				// reset afterwards to place the window at the parent's origin at unit scale.
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_equipScript.InitModule(this, connectPanel, charInfoPanelManager);
				
				// The prefab reference is dropped and unused assets are unloaded; the instantiated
				// copy is a separate object and stays in the scene.
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_equipScript._equipWindow);
			}
			_equipScript.EquipInit();
			break;
		case WindowStatus.WINDOW_SKILL:
			_skillScript.InitSkill();
			break;
		case WindowStatus.WINDOW_ARENA:
			_arenaScript.InitArena();
			break;
		case WindowStatus.WINDOW_FORGE:
			_forgeScript.InitForge();
			break;
		case WindowStatus.WINDOW_MERCENARY:
			_mercenaryScript.InitMercenary();
			break;
		case WindowStatus.WINDOW_TRANSLATE:
			_translateScript.InitTranslate();
			break;
		case WindowStatus.WINDOW_PET:
			_petScript.InitPet();
			break;
		case WindowStatus.WINDOW_TRAINING:
			// Looked up among the parent's children instead of loaded from Resources;
			// GetComponentInChildren skips inactive objects by default.
			if(_trainingScript == null) _trainingScript = transform.parent.GetComponentInChildren<TrainingScript>();
			_trainingScript.InitTraining();
			break;
		case WindowStatus.WINDOW_MONTH:
			_monthGoldScript.InitMonthlyGoldWindow();
			break;
		case WindowStatus.WINDOW_AC_BATTLE:
			_acBattleScript.InitACBattle();
			break;
		}
		
		// 解决按ESC退出状态不正常问题
		if(stageInput!=null){
			if(nowWindowStatus==WindowStatus.WINDOW_NONE){
				StageInput.status = StageInput.StageSceneStatus.STATUS_STAGE;
			}else{
				StageInput.status = StageInput.StageSceneStatus.STATUS_MISSION;
			}
		}
	}
	
	/// <summary>
	/// Hides every registered window and defers module setup to InitWindow on the next Update. It
	/// creates no window and checks no level limit, unlike EnterWindow.
	/// </summary>
	public void ChangeWindowStatus(WindowStatus status)
	{
		if(status == WindowStatus.WINDOW_NONE)
		{
			blackMask.SetActive(false);
		}
		else
		{
			blackMask.SetActive(true);
		}
		
		for(int i = 0; i < _windowList.Count; ++i)
		{
			((GameObject)_windowList[i]).SetActive(false);
		}
		
		nowWindowStatus = status;
		// Picked up by the next Update, which then calls InitWindow for this status.
		isWindowInit = true;
	}
	
	/// <summary>
	/// Opens a module immediately and creates its window on first use. Unlike ChangeWindowStatus,
	/// it neither hides other windows nor raises isWindowInit.
	/// </summary>
	public void EnterWindow(WindowStatus status)
	{
		switch(status)
		{
		case WindowStatus.WINDOW_NONE:
			// Closing goes through ChangeWindowStatus to hide windows and clear the mask before
			// the stored callback runs.
			ChangeWindowStatus(WindowStatus.WINDOW_NONE);
			if(_closeCallback!=null){
				_closeCallback();
			}
			break;
		// Attribute and inventory share one window and script, so whichever branch runs first
		// creates it for both.
		case WindowStatus.WINDOW_ATTRIBUTE:
			if(_attributeScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/AttributeWindow") as GameObject;
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_attributeScript=gameObj.GetComponent<AttributeScript>();
					
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_attributeScript.InitModule(this, connectPanel, charInfoPanelManager);
				
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_attributeScript._attributeWindow);
			}
			_attributeScript.EnterAttribute();
			break;
		case WindowStatus.WINDOW_INVENTORY:
			if(_attributeScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/AttributeWindow") as GameObject;
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_attributeScript=gameObj.GetComponent<AttributeScript>();
					
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_attributeScript.InitModule(this, connectPanel, charInfoPanelManager);
				
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_attributeScript._attributeWindow);
			}
			_attributeScript.EnterInventory();
			break;
		// This branch only creates and registers the equipment window; EquipInit is called from
		// InitWindow.
		case WindowStatus.WINDOW_EQUIP_AVATOR:
		case WindowStatus.WINDOW_EQUIP_HELMET:
		case WindowStatus.WINDOW_EQUIP_WEAPON:
		case WindowStatus.WINDOW_EQUIP_HAND:
		case WindowStatus.WINDOW_EQUIP_WAIST:
		case WindowStatus.WINDOW_EQUIP_ACCESSORY:
		case WindowStatus.WINDOW_EQUIP_ARMOR:
		case WindowStatus.WINDOW_EQUIP_RING:
		case WindowStatus.WINDOW_EQUIP_BOOT:
		case WindowStatus.WINDOW_EQUIP_PET:
			if(_equipScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/EquipWindow") as GameObject;//扩展
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_equipScript=gameObj.GetComponent<EquipScript>();
				
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				
				_equipScript.InitModule(this, connectPanel, charInfoPanelManager);
				
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_equipScript._equipWindow);
			}
			break;
		case WindowStatus.WINDOW_SKILL:
			if(_skillScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/SkillWindow") as GameObject;//扩展
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_skillScript=gameObj.GetComponent<SkillScript>();
					
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_skillScript.InitModule(this, connectPanel);
				
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_skillScript._skillWindow);
			}
			_skillScript.EnterSkill();
			break;
		case WindowStatus.WINDOW_ARENA:
			// Blocked while mLevel + 1 is below the limit: with a limit of 10, mLevel 8 gives 9 <
			// 10 and shows the level message with 10, while mLevel 9 passes.
			int arenaLv=KGameData.sJsObjData_GameStaticValues["ARENA_LV_LIMIT"].toInt();
			if(ValvaVio_Caches.sCharData.mLevel+1<arenaLv){
				connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_MODULE_LEVEL_LIMIT", new object[] {
							
							arenaLv
			}));
				// Returning here skips the nowWindowStatus update at the end of the method.
				return;
			}
			
			if(_arenaScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/ArenaWindow") as GameObject;//扩展
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_arenaScript=gameObj.GetComponent<ArenaScript>();
					
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_arenaScript.InitModule(this, connectPanel);
				
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_arenaScript._arenaWindow);
			}
			_arenaScript.EnterArena();
			break;
		case WindowStatus.WINDOW_FORGE:
			// Compares mLevel without the +1: with STRENGTHEN_LEVEL 10, mLevel 9 opens
			// FORGE_HERO_UP and mLevel 10 opens FORGE_EQUIP_UP. EnterForgeWindow then applies its
			// own limit for the chosen tab.
			if(ValvaVio_Caches.sCharData.mLevel<KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LEVEL"].toInt()){
				EnterForgeWindow(ForgeScript.SubType.FORGE_HERO_UP, -99);
				
				break;
			}
			EnterForgeWindow(ForgeScript.SubType.FORGE_EQUIP_UP, -99);
			break;
		case WindowStatus.WINDOW_MERCENARY:
			if(_mercenaryScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/MercenaryWindow") as GameObject;//扩展
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_mercenaryScript=gameObj.GetComponent<MercenaryScript>();
					
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_mercenaryScript.InitModule(this, connectPanel, charInfoPanelManager);
		
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_mercenaryScript._mercenaryWindow);
			}
			_mercenaryScript.EnterMercenary();
			break;
		case WindowStatus.WINDOW_TRANSLATE:
			// Opens the PET tab; the level check and window creation live in EnterTranslateWindow.
			EnterTranslateWindow(TranslateScript.LeftType.PET);
			break;
		case WindowStatus.WINDOW_PET:
			
			int petLv=KGameData.sJsObjData_GameStaticValues["PET_LEVEL_LIMIT"].toInt();
			if(ValvaVio_Caches.sCharData.mLevel+1<petLv){
				connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_MODULE_LEVEL_LIMIT", new object[] {
							
							petLv
			}));
				return;
			}
			if(_petScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/PetWindow") as GameObject;//扩展
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_petScript=gameObj.GetComponent<PetScript>();
					
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_petScript.InitModule(this, connectPanel, charInfoPanelManager);
				
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_petScript._petWindow);
			}
			_petScript.EnterPet();
			break;
		case WindowStatus.WINDOW_TRAINING:
			// Shows a fixed message and creates no window, yet nowWindowStatus still becomes
			// WINDOW_TRAINING below.
			connectPanel.mSimpleMessageDialog.SimpleShow("该功能尚未开放");
			break;
		case WindowStatus.WINDOW_MONTH:
			if(_monthGoldScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/MonthlyGoldWindow") as GameObject;//扩展
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_monthGoldScript=gameObj.GetComponent<MonthlyGoldScript>();
					
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_monthGoldScript.InitModule(this, connectPanel, charInfoPanelManager);
				
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_monthGoldScript._monthlyWindow);
			}
			_monthGoldScript.EnterMonthlyGoldWindow();
			break;
		// Creates and registers the window but calls no enter method; the param overload calls
		// EnterACBattle afterwards.
		case WindowStatus.WINDOW_AC_BATTLE:
			
			int acLv=KGameData.sJsObjData_GameStaticValues["AC_BATTLE_OPEN"].toInt();
			if(ValvaVio_Caches.sCharData.mLevel+1<acLv){
				connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_MODULE_LEVEL_LIMIT", new object[] {
							
							acLv
			}));
				return;
			}
			if(_acBattleScript == null)
			{
				GameObject obj=Resources.Load("Modules/SummerModules/ACBattleWindow") as GameObject;//扩展
				GameObject gameObj=Object.Instantiate(obj) as GameObject;
				_acBattleScript=gameObj.GetComponent<ACBattleScript>();
					
				gameObj.transform.parent = transform.parent;
				gameObj.transform.localPosition = Vector3.zero;
				gameObj.transform.localScale = Vector3.one;
				_acBattleScript.InitModule(this, connectPanel, charInfoPanelManager);
				
				obj = null;
				Resources.UnloadUnusedAssets();
				
				_windowList.Add(_acBattleScript._acBattleWindow);
			}
			break;
		}
		
		// Reached after every break; only the level-limit returns skip it.
		nowWindowStatus = status;
	}
	
	/// <summary>
	/// Stores the callback before entering, so it fires when the window later closes with
	/// WINDOW_NONE.
	/// </summary>
	public void EnterWindow(WindowStatus status,CommCallback _callback){
		_closeCallback=_callback;
		EnterWindow(status);
	}
	
	/// <summary>
	/// For forge and translate, param is cast to that module's enum; for AC battle it is forwarded
	/// to EnterACBattle; for any other status it is ignored. The callback is stored first, so it is
	/// replaced even when a level check refuses entry.
	/// </summary>
	public void EnterWindow(WindowStatus status, int param,CommCallback _callback)
    {
		_closeCallback=_callback;
        if (status == WindowStatus.WINDOW_FORGE)
        {
            EnterForgeWindow((ForgeScript.SubType)param, -99);
        }
        else if (status == WindowStatus.WINDOW_TRANSLATE)
        {
            EnterTranslateWindow((TranslateScript.LeftType)param);
        }
        else if (status == WindowStatus.WINDOW_AC_BATTLE)
        {
            EnterWindow(status);
            // Still null when the level check refused the first entry, because the window is then
            // never created.
            if (_acBattleScript != null)
            {
                _acBattleScript.EnterACBattle(param);
            }
        }
        else
        {

            EnterWindow(status);
        }
	}
	
	/// <summary>
	/// Picks the level limit for the requested tab; any subtype without a case keeps the
	/// SYNTHESIS_LEVEL default. equip_at is passed unchanged to ForgeScript.EnterForge.
	/// </summary>
	public void EnterForgeWindow(ForgeScript.SubType sub_type, int equip_at){
		
		int	lvLimit=KGameData.sJsObjData_GameStaticValues["SYNTHESIS_LEVEL"].toInt();
		
		switch(sub_type){
			case ForgeScript.SubType.FORGE_EQUIP_UP:
				lvLimit=KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LEVEL"].toInt();
				break;
			case ForgeScript.SubType.FORGE_HERO_UP:
				lvLimit=KGameData.sJsObjData_GameStaticValues["SYNTHESIS_LEVEL"].toInt();
				break;
			case ForgeScript.SubType.FORGE_EQUIP_REFRESH:
				lvLimit=KGameData.sJsObjData_GameStaticValues["FLASH_LEVEL"].toInt();
				break;	
			case ForgeScript.SubType.FORGE_GEM:
				lvLimit=KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_OPEN"].toInt();
				break;
			case ForgeScript.SubType.FORGE_EQUIP_MAGIC:
				lvLimit=KGameData.sJsObjData_GameStaticValues["FLASH_LEVEL"].toInt();
				break;				
		}
		// Same rule as EnterWindow: with a limit of 15, mLevel 13 is refused and mLevel 14 is
		// allowed.
		if(ValvaVio_Caches.sCharData.mLevel+1<lvLimit){
				connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_MODULE_LEVEL_LIMIT", new object[] {
							
							lvLimit
			}));
				return;
		}
		
		// Created the same way as in EnterWindow when the field is empty.
		if(_forgeScript == null)
		{
			GameObject obj=Resources.Load("Modules/SummerModules/ForgeWindow") as GameObject;//扩展
			GameObject gameObj=Object.Instantiate(obj) as GameObject;
			_forgeScript=gameObj.GetComponent<ForgeScript>();
			
			gameObj.transform.parent = transform.parent;
			gameObj.transform.localPosition = Vector3.zero;
			gameObj.transform.localScale = Vector3.one;
			_forgeScript.InitModule(this, connectPanel, charInfoPanelManager);
			
			obj = null;
			Resources.UnloadUnusedAssets();

			_windowList.Add(_forgeScript._forgeWindow);
		}
		_forgeScript.EnterForge(sub_type, equip_at);
		// Set here as well because the param overload reaches this method without going through
		// EnterWindow.
		nowWindowStatus = WindowStatus.WINDOW_FORGE;
	}
	
	
	
	
	/// <summary>
	/// Checks only CHANGE_LV_LIMIT, whatever subtype is requested, then opens the translate module
	/// on that subtype.
	/// </summary>
	public void EnterTranslateWindow(TranslateScript.LeftType subtype){
		
		int	lvLimit=KGameData.sJsObjData_GameStaticValues["CHANGE_LV_LIMIT"].toInt();
		if(ValvaVio_Caches.sCharData.mLevel+1<lvLimit){
				connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_MODULE_LEVEL_LIMIT", new object[] {
							
							lvLimit
			}));
				return;
		}
		
		if(_translateScript == null)
		{
			
			GameObject obj=Resources.Load("Modules/SummerModules/TranslateWindow") as GameObject;//扩展
			GameObject gameObj=Object.Instantiate(obj) as GameObject;
			_translateScript=gameObj.GetComponent<TranslateScript>();
					
			gameObj.transform.parent = transform.parent;
			gameObj.transform.localPosition = Vector3.zero;
			gameObj.transform.localScale = Vector3.one;
			_translateScript.InitModule(this, connectPanel, charInfoPanelManager);
			
			obj = null;
			Resources.UnloadUnusedAssets();
			
			_windowList.Add(_translateScript._translateWindow);
		}
		_translateScript.EnterTranslate(subtype);
		// Needed because the param overload calls this method directly and never reaches the
		// status update in EnterWindow.
		nowWindowStatus = WindowStatus.WINDOW_TRANSLATE;
	}
}
