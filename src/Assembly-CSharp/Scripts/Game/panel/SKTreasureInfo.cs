/*
 * Drives a treasure detail panel with a plain view, an increase mode that feeds experience
 * materials, and an advance mode that raises grade. SetTreasure stores the treasure, its candidate
 * material list and the SKTreasureMain owner, resets the widgets and fills the view that matches
 * the treasure's runtime type. The buttons then open the increase frame, which animates the frame
 * wider before showing the material inventory, or the advance frame, which counts required
 * materials in the list. Selections live in _selectList and are handed to the owner on commit.
 * UpdateIncreaseInfo and UpdateAdvanceInfo rebuild the view from fresh data, and newbie guide
 * steps are offered at open, advance and close.
 */
using UnityEngine;
using System.Collections.Generic;

public class SKTreasureInfo : MonoBehaviour
{
	/// <summary>
	/// Frame x-scale of the plain view; BarFrameScale measures the close button and content offsets
	/// from this width.
	/// </summary>
	private const float Bar_Frame_Default = 500f;
	/// <summary>
	/// Frame x-scale the increase animation widens to.
	/// </summary>
	private const float Bar_Frame_MAX = 900f;
	/// <summary>
	/// Close button x position when the frame is at the default width.
	/// </summary>
	private const float BTN_CLOSE_X = 250f;
	
	public GameObject	mainObj;

	public GameObject BarFrameObj;
	public UIButton btnClose;
	public UIButton btn0;
	public UILabel labelBtn0;
	public UIButton btn1;
	public UILabel labelBtn1;
	public UIButton btn2;
	public UILabel labelBtn2;
		
	public GameObject materialsObj;
	/// <summary>
	/// Fixed material slots; their count caps how many materials one increase can select.
	/// </summary>
	public InventoryGrid[] materialsArr;
	public UILabel labelTypeName;
	public GameObject packageObj;
	public UIButton btn3;
	public UIButton btn4;
	public InventGroupPanel	inventGroupPanel;
	public UILabel labelName;
	public UILabel labelGrade;
	public UILabel labelLevel;
	public UILabel labelExp;
	public UILabel labelExplain;
	
	public UILabel	labelExpAdd;
	public UILabel	labelLevelAdd;
	
	public UISprite	mSprite;

	public GameObject	moneyCost;
	public UILabel	labelMoneyCost;
	public UILabel	labelMoney;
	
	public UILabel	labelMaterialList;

	public UILabel[] labelMulLanguageArr;
	
	public ParticleSystem fxIncrease;
	public ParticleSystem fxAdvance;
	
	private Treasure	_treasure;
	/// <summary>
	/// Candidate materials; ResortMaterialList replaces it with a sorted list built from
	/// Treasure.Create results.
	/// </summary>
	private List<Treasure>	_mList;
	
	private SKTreasureMain	_OnClickMain = null;

	/// <summary>
	/// In increase mode holds slot_id indexes into _mList; in advance mode holds list_id values
	/// added by GetMaterialsNum. ResetMaterials recreates it empty.
	/// </summary>
	private List<int>	_selectList;
	
	/// <summary>
	/// Cleared by GetMaterialsNum on any shortfall; BtnAdvanceCommitEvent refuses to commit while
	/// it is false.
	/// </summary>
	private bool	_isMaterialsEnough;

	
//====================================================初始化=======================================
	public void InitMulLanguage()
	{
		KMulLanguage.sSetLabelText(labelMulLanguageArr, new string[]{"S_ONE_KEY_ADD", "S_EQUIP_UP"});

		labelMaterialList.text	= KMulLanguage.sGetText("S_EQUIP_UP_T") + KMulLanguage.sGetText("S_MATERIAL");
		labelBtn2.text			= KMulLanguage.sGetText("S_GRADE_T");
	}
	
	/// <summary>
	/// Localizes labels, stores state and resets before showing the panel. A TreasureAY gets equip
	/// and advance buttons; any other treasure gets only a confirm button that closes the panel.
	/// </summary>
	public void SetTreasure(Treasure treasure, List<Treasure> materialList, SKTreasureMain main)
	{
		InitMulLanguage();
		
		_treasure = treasure;
		_mList = materialList;
		_OnClickMain = main;
		
		ResetAll();	
		
		this.gameObject.SetActive(true);

		UIEventListener.Get(btnClose.gameObject).onClick	= BtnCloseEvent;
		
		if(_treasure is TreasureAY)
			InitTreasureAY((TreasureAY)_treasure);
		else
			InitTreasure();
		
		// The first guide step points at btn2, the advance button.
		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Select_1);
	}

	/// <summary>
	/// Returns to the plain layout: only btn1 shown, increase and advance widgets hidden, frame at
	/// default width and the inventory panel released.
	/// </summary>
	public void ResetAll()
	{
		btn0.gameObject.SetActive(false);
		btn1.gameObject.SetActive(true);
		btn2.gameObject.SetActive(false);
		
		packageObj.SetActive(false);
		
		labelExpAdd.gameObject.SetActive(false);
		labelLevelAdd.gameObject.SetActive(false);

		moneyCost.SetActive(false);
	
		ResetMaterials();
		
		materialsObj.SetActive(false);		
		
		BarFrameScale(Bar_Frame_Default);
		
		inventGroupPanel.Release();
	}
	
	public void ResetMaterials()
	{
		_selectList	= new List<int>();
		
		for(int i = 0; i < materialsArr.Length; i++)
		{
			materialsArr[i].gameObject.SetActive(true);
			
			materialsArr[i].ResetGrid();
			materialsArr[i].SetColor(new Color(1, 1, 1));
		}
	}
	
	/// <summary>
	/// Also the iTween onupdate target, so it runs on each frame with the tweened width. Widening
	/// by d moves the close button right by d/2 and the content left by d/2; at 900 the offset is
	/// (900-500)/2 = 200, putting the close button at 450 and mainObj at -200.
	/// </summary>
	public void BarFrameScale(float scale)
	{
		Vector3 vec	= BarFrameObj.transform.localScale;
		vec.x			= scale;
		
		BarFrameObj.transform.localScale = vec;
		
		float toPos	= (scale - Bar_Frame_Default) / 2;
		
		vec			= btnClose.gameObject.transform.localPosition;
		vec.x			= BTN_CLOSE_X + toPos;
		btnClose.gameObject.transform.localPosition = vec;
		
		vec			= mainObj.transform.localPosition;
		vec.x			= toPos * -1;
		mainObj.transform.localPosition = vec;
	}
	
	public void ClosePanel()
	{
		this.gameObject.SetActive(false);
	}
	
	public void InitTreasure()
	{
		labelName.text		= _treasure.GetName();
		mSprite.spriteName	= "" + _treasure.id;
		labelExplain.text		= _treasure.GetDesc();
		
		labelExp.text			= "";
		labelLevel.text		= "";
		labelGrade.text		= "";
		
		UIEventListener.Get(btn1.gameObject).onClick = BtnCloseEvent;
		labelBtn1.text	= KMulLanguage.sGetText("S_CONFIRM");
	}
	
	public void InitTreasureAY(TreasureAY trea)
	{
		labelName.text		= _treasure.GetName();
		mSprite.spriteName	= "" + trea.id;
		labelExplain.text		= trea.GetDesc();
		
		InitTreasureAYBasic(trea);
		
		// A negative list_id shows the unload label, otherwise the equip label.
		if(trea.list_id < 0)
			labelBtn0.text			= KMulLanguage.sGetText("S_UNLOAD");
		else
			labelBtn0.text			= KMulLanguage.sGetText("S_EQUIP");
    	labelBtn1.text			= KMulLanguage.sGetText("S_EQUIP_UP");
    	
    	btn0.gameObject.SetActive(true);
    	btn1.gameObject.SetActive(false);
    	btn2.gameObject.SetActive(true);
    	
    	// btn1 is hidden here, so this view offers only equip through the owner and advance.
    	UIEventListener.Get(btn0.gameObject).onClick 	= BtnEquiptEvent;
    	UIEventListener.Get(btn2.gameObject).onClick 	= BtnAdvanceEvent;
	}
	
	/// <summary>
	/// Header-only refresh, reused after each increase or advance: experience and level are blanked
	/// and grade is shown in yellow.
	/// </summary>
	public void InitTreasureAYBasic(TreasureAY trea)
	{
		labelName.text		= _treasure.GetName();
		labelExp.text		= "";
		labelLevel.text		= "";
		labelGrade.text		= KMulLanguage.sGetText("S_GRADE_T") + ": " + KGameDefine.LABEL_COLOR_YELLOW + trea.GetGradeDesc();
	}
//===================================强化=============================================================
	//弹出增幅框
	public void InitIncreaseFrame()
	{
		btn0.gameObject.SetActive(false);
		btn1.gameObject.SetActive(false);
		btn2.gameObject.SetActive(false);
		
		moneyCost.gameObject.SetActive(true);
		
		UIEventListener.Get(btn3.gameObject).onClick = BtnOneKeyAddEvent;
    	UIEventListener.Get(btn4.gameObject).onClick = BtnIncreaseCommitEvent;
		
		materialsObj.gameObject.SetActive(true);
		
		labelTypeName.text =  KMulLanguage.sGetText("S_EQUIP_UP_T") + KMulLanguage.sGetText("S_MATERIAL") + ":";
		
		ResortMaterialList();
		
		TreasureAY trea = (TreasureAY)_treasure;
			
		labelExplain.text = trea.GetDamageDesc() + "\n\n" + trea.GetDamageMaxDesc();

		// Zero added experience hides the preview labels but still writes the cost for 0.
		SetAddExpAndMoneyCost(0);
		SetMoney(ValvaVio_Caches.sCharData.mMoney);
					
		// 屏幕动画
		iTween.ValueTo(this.gameObject, iTween.Hash("from", Bar_Frame_Default, "to", Bar_Frame_MAX, 
			"time", 0.15f, "onupdate","BarFrameScale", "oncomplete", "OpenIncreaseFrame"));
	}
	
	//动画结束后初始化选择包裹
	public void OpenIncreaseFrame()
	{		
		packageObj.gameObject.SetActive(true);
		
		InitInventGroupPanel();
	}
	
	/// <summary>
	/// Places the +exp label just right of labelExp and raised by a third of its height; the cost
	/// comes from Treasure.sGetMoneyCost and the level gain from GetAddLevel, both given the same
	/// addExp.
	/// </summary>
	public void SetAddExpAndMoneyCost(int addExp)
	{
		if(addExp > 0)
		{
			labelExpAdd.gameObject.SetActive(true);
			labelExpAdd.text = KGameDefine.LABEL_COLOR_EXP + "+" + addExp;
			
			Vector3 vec	= labelExp.gameObject.transform.localPosition;
			vec.x		+= labelExp.Width;
			vec.y 		+= labelExp.Height / 3f;
			labelExpAdd.gameObject.transform.localPosition	= vec;
		}
		else
		{
			labelExpAdd.gameObject.SetActive(false);
		}
		
		labelMoneyCost.text = KGameDefine.LABEL_COLOR_MONEY + Treasure.sGetMoneyCost(addExp);
		
		//level
		SetLevelAdd(((TreasureAY)_treasure).GetAddLevel(addExp));
	}
	
	public void SetLevelAdd(int addLevel)
	{
		if(addLevel > 0)
		{
			labelLevelAdd.gameObject.SetActive(true);
			labelLevelAdd.text	= KGameDefine.LABEL_COLOR_LEVEL + "+" + addLevel;
			Vector3 vec	= labelLevel.gameObject.transform.localPosition;
			vec.x		+= labelLevel.Width;
			vec.y 		+= labelLevel.Height / 3f;
			labelLevelAdd.gameObject.transform.localPosition	= vec;
		}
		else
		{
			labelLevelAdd.gameObject.SetActive(false);
		}
	}
	
	public void SetMoney(int money)
	{
		labelMoney.text = KGameDefine.LABEL_COLOR_MONEY + money;
	}
	
	/// <summary>
	/// Bubble sort ascending by id; only strictly greater ids swap, so equal ids keep their order,
	/// and ids [5,2,9] become [2,5,9].
	/// </summary>
	public void ResortMaterialList()
	{
		for(int i = 0; i < _mList.Count; i++)
		{
			for(int j = 0; j < (_mList.Count - 1 - i); j++)
			{
				if(_mList[j].id > _mList[j+1].id)
				{
					Treasure trea = _mList[j];
					_mList[j] = _mList[j+1];
					_mList[j+1] = trea;
				}
			}
		}
		
		//copy material
		List<Treasure> list	= new List<Treasure>();
		// Rebuilds each entry through Treasure.Create with id, exp, level and grade, then carries
		// list_id across so commits can still name the original items.
		for(int i = 0; i < _mList.Count; i++)
		{
			Treasure trea		= Treasure.Create(_mList[i].id, _mList[i].exp, _mList[i].level, _mList[i].grade);
			trea.list_id		= _mList[i].list_id;
			
			list.Add(trea);
		}
		_mList = list;
	}
	
	/// <summary>
	/// Setting slot_id to the list index is what lets _selectList entries index both _mList and the
	/// inventory grid.
	/// </summary>
	public void InitInventGroupPanel()
	{
		inventGroupPanel.InitInventoryGridArr(_mList.Count);
		
		for(int i = 0; i < _mList.Count; i++)
		{
			_mList[i].slot_id	= i;
			inventGroupPanel.GetInventoryGrid(i).InitGrid(_mList[i], OnClickInventGridCallBack);
		}
	}
	
	//return: true: change the selectedList / or on false
	public bool SelectedListCheckGet(int slot_id)
	{
		// Removing always succeeds and unhighlights the grid; adding fails once the selection
		// fills materialsArr, and the false return makes the caller skip the redraw. Highlighting
		// of added items happens in ShowSelectList.
		if(_selectList.Contains(slot_id))
		{
			_selectList.Remove(slot_id);
			inventGroupPanel.GetInventoryGrid(slot_id).SetSelected(false);
		}
		else
		{
			if(_selectList.Count >= materialsArr.Length)
			{
				return false;
			}
			_selectList.Add(slot_id);
		}
		
		return true;
	}
	
	/// <summary>
	/// Slot k shows the kth selected material in selection order, the remaining slots are cleared,
	/// and the summed GetProvideExp drives the preview; two picks giving 10 and 30 fill slots 0 and
	/// 1 and preview +40.
	/// </summary>
	public void ShowSelectList()
	{
		int count			= 0;
		int addExp			= 0;
		for(; count<_selectList.Count; count++)
		{
			addExp			+= _mList[_selectList[count]].GetProvideExp();
			inventGroupPanel.GetInventoryGrid(_selectList[count]).SetSelected(true);
			// Same callback as the inventory, so clicking a filled material slot toggles that
			// material off through its slot_id.
			materialsArr[count].InitGrid(_mList[_selectList[count]], OnClickInventGridCallBack);
		}
		for(;count<materialsArr.Length; count++)
		{
			materialsArr[count].ResetGrid();
		}
		SetAddExpAndMoneyCost(addExp);
	}
	
	public void OnClickInventGridCallBack(InventoryBase invent)
	{
		if(SelectedListCheckGet(invent.slot_id))
			ShowSelectList();
	}
	
	//---------------------------一键添加
	private void BtnOneKeyAddEvent(GameObject gObj)
	{
		if(_mList.Count == 0)
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TREASURE_NO_MATERIAL"));
			return;
		}
		
		int count	= _selectList.Count;
		
		bool changeLayout	= false;

		// Each free slot takes the first unselected material with id below 3 and level 0; a pass
		// that finds none stops the outer loop. Materials added here never trip the isHighLevel
		// warning at commit.
		for(int j = count; j < materialsArr.Length; j++)
		{
			int i;
			for(i = 0; i < _mList.Count; i++)
			{
				int slot_id	= _mList[i].slot_id;
				if(_selectList.Contains(slot_id) == false)
				{
					if( _mList[i].id >= 3 )
						continue;
					if ( _mList[i].level != 0 )	continue;
					
					_selectList.Add(slot_id);
					changeLayout = true;
					break;
				}
			}
			
			if( i == _mList.Count)
			{
				break;
			}
		}

		// 重排界面
		if (changeLayout) {
			ShowSelectList();
		}
	}
	//---------------------------增幅
	private void BtnIncreaseCommitEvent(GameObject gObj)
	{
		if(IsTreasureLevelMax())
			return;
		
		if(_selectList.Count == 0)
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TREASURE_NO_MATERIAL"));
			return;
		}
		
		// Any selected material with id above 2 or level above 0 routes through a confirm dialog
		// whose cancel does nothing.
		bool isHighLevel	= false;
		if(_selectList.Count > 0)
		{			
			for(int i = 0; i < _selectList.Count; i++)
			{
				if(_mList[_selectList[i]].id > 2 || _mList[_selectList[i]].level > 0)
				{
					isHighLevel	= true;
					break;
				}
			}
		}
		
		if(isHighLevel == true)
		{
			_OnClickMain.mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_TREASURE_UPDATE_WARN"), TreasureIncreaseCommint, TreasureIncreaseCancel);
		}
		else
		{
			TreasureIncreaseCommint();
		}
	}
	
	private void TreasureIncreaseCancel()
	{
	}

	/// <summary>
	/// Turns selected slot indexes into list_id values before handing them to the owner.
	/// </summary>
	private void TreasureIncreaseCommint()
	{
		if(_selectList.Count > 0 && _OnClickMain != null)
		{
			List<int> increaseList		= new List<int>();

			for(int i=0; i<_selectList.Count; i++)
			{
				increaseList.Add(_mList[_selectList[i]].list_id);
			}
			
			_OnClickMain.OnClickTreasureIncrease(_treasure, increaseList);
		}
	}
	
	/// <summary>
	/// Replays the effect from time zero, then rebuilds in the increase frame's order: sort, rebind
	/// the inventory, clear the selection, and let ShowSelectList with the empty selection reset
	/// the slots and preview.
	/// </summary>
	public void UpdateIncreaseInfo(Treasure _trea, List<Treasure> materialList)
	{
		fxIncrease.Simulate(0, true);
		fxIncrease.Play(true);
		
		inventGroupPanel.Release();
		
		_treasure	= _trea;
		_mList		= materialList;
		
		TreasureAY trea	= (TreasureAY)_treasure;

		InitTreasureAYBasic(trea);
		
		ResortMaterialList();	//for materials
		
		InitInventGroupPanel();	//for inventory
		
		labelExplain.text	= trea.GetDamageDesc() + "\n\n" + trea.GetDamageMaxDesc();

		ResetMaterials();
		SetMoney(ValvaVio_Caches.sCharData.mMoney);
		ShowSelectList();
	}
	
	/// <summary>
	/// At max level shows a warning and returns true; the text differs when IsLevelMaxReal also
	/// holds.
	/// </summary>
	public bool IsTreasureLevelMax()
	{
		if(((TreasureAY)_treasure).IsLevelMax())
		{
			// cusdamage = max
			string warn = KMulLanguage.sGetText("S_TREASURE_UPDATE_WARN_1");
			
			// cusdamage = real max
			if(((TreasureAY)_treasure).IsLevelMaxReal())
			{
				warn = KMulLanguage.sGetText("S_TREASURE_UPDATE_WARN_2");
			}
			
			_OnClickMain.mConnectPanel.mSimpleMessageDialog.SimpleShow(warn);
			return true;
		}
		return false;
	}
	
//================================================进阶=======================================	
	public void OpenAdvanceFrame()
	{
		btn0.gameObject.SetActive(false);
		btn1.gameObject.SetActive(true);
		btn2.gameObject.SetActive(false);
		
		moneyCost.gameObject.SetActive(true);
			
		labelBtn1.text			= KMulLanguage.sGetText("S_GRADE_T");
		UIEventListener.Get(btn1.gameObject).onClick = BtnAdvanceCommitEvent;
		
		materialsObj.gameObject.SetActive(true);
		labelTypeName.text =  KMulLanguage.sGetText("S_GRADE_T") + KMulLanguage.sGetText("S_MATERIAL");
		
		InitAdvanceInfo();	
	}
	
	/// <summary>
	/// Below max grade the explanation adds the requirement text, passing
	/// sGetAdvanceNeedLevel(grade + 1) + 1, plus the next grade's description.
	/// </summary>
	public void InitAdvanceInfo()
	{
		ResetMaterials();
		
		_isMaterialsEnough			= true;
		
		TreasureAY trea				= (TreasureAY)_treasure;
		
		labelExplain.text				= trea.GetAdvanceDesc(trea.grade) + "\n";
		
		if(trea.IsGradeMax() == false)
		{
			labelExplain.text			+= KMulLanguage.sGetText("M_TREASURE_GRADE_UP_INFO", TreasureAY.sGetAdvanceNeedLevel(trea.grade + 1) + 1)
												+ trea.GetAdvanceDesc(trea.grade + 1);
		}
		
		// Each row is read as [id, needed count]; slot k shows row k with have/need in its corner,
		// greyed with red text when short, so 1 of 3 shows 1/3 in red.
		int[][] arr						= trea.GetAdvanceMaterial();
														
		int iCount						= 0;
		if(arr != null)
		{
			for(; iCount < arr.Length; iCount++)
			{
				int id					= arr[iCount][0];
				int needNum				= arr[iCount][1];
				int num					= GetMaterialsNum(id, needNum);
				
				InventoryBase found			= new InventoryTreasure(id);
							
				materialsArr[iCount].InitGrid(found, OnClickMaterialsCallBack);
							
				string color				= string.Empty;
				if(num < needNum)
				{
					color				= KGameDefine.RED_WORD;
					materialsArr[iCount].SetColor(new Color(0.6f, 0.6f, 0.6f));
				}
				
				materialsArr[iCount].SetCornerLabel(InventoryGrid.Label_Position.BOTTOM_RIGHT, color+num+"/"+needNum);
			}	
		}
				
		// Unused slots are hidden, not cleared; ResetMaterials reactivates them on the next pass.
		for(;iCount < materialsArr.Length; iCount++)
		{
			materialsArr[iCount].gameObject.SetActive(false);
		}
		
		labelMoneyCost.text = KGameDefine.LABEL_COLOR_MONEY + trea.GetAdvanceNeedMoney();	
		SetMoney(ValvaVio_Caches.sCharData.mMoney);
	}
	
	public void OnClickMaterialsCallBack(InventoryBase invent)
	{
		if(invent != null)
			KCoreManager.inst.mConnectPanel.mGotInvenInfo.SetInvenInfo(invent);
	}
	
	/// <summary>
	/// Counts up to num materials of this id at level 0 and grade 0, adding each one's list_id to
	/// _selectList so the advance commit sends exactly these. A shortfall clears
	/// _isMaterialsEnough, which InitAdvanceInfo set once before looping over all rows, so one
	/// short row fails the whole advance.
	/// </summary>
	public int GetMaterialsNum(int id, int num)
	{
		int count					= 0;
		for(int i = 0; i < _mList.Count; i++)
		{
			if(_mList[i].id == id && _mList[i].level == 0 && _mList[i].grade == 0)
			{
				count ++;
				_selectList.Add(_mList[i].list_id);
				if(count >= num)
					break;
			}
		}
		
		if(count < num)
		{
			_isMaterialsEnough = false;
		}
		
		return count;
	}
	
	/// <summary>
	/// Checks run in order: grade max, owner present, materials, character level via CanAdvance,
	/// then money; the first failure shows its message and stops.
	/// </summary>
	private void BtnAdvanceCommitEvent(GameObject gObj)
	{
		if(IsTreasureGradeMax())
			return;
		
		if(_OnClickMain == null)
			return;		
			
		if(_isMaterialsEnough == false)
		{
			_OnClickMain.mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_MATERIAL_LACK"));
			return;
		}
		if(((TreasureAY)_treasure).CanAdvance(ValvaVio_Caches.sCharData.mLevel) == false)
		{
			_OnClickMain.mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_TREASURE_GRADE_UP_WARN", TreasureAY.sGetAdvanceNeedLevel(_treasure.grade + 1) + 1));
			return;
		}
		if(((TreasureAY)_treasure).GetAdvanceNeedMoney() > ValvaVio_Caches.sCharData.mMoney)
		{
			_OnClickMain.mConnectPanel.messageDialog.ShowLackMoney();
			return;
		}
		
		_OnClickMain.OnClickTreasureAdvance(_treasure, _selectList);
	}
	
	/// <summary>
	/// Offers the closing guide step, plays the effect, then rebuilds the advance view;
	/// InitAdvanceInfo empties the selection before recounting.
	/// </summary>
	public void UpdateAdvanceInfo(Treasure _trea, List<Treasure> materialList)
	{
		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Close);
		
		fxAdvance.Simulate(0, true);
		fxAdvance.Play(true);
		
		inventGroupPanel.Release();
		
		_treasure	= _trea;
		_mList		= materialList;
		
		TreasureAY trea	= (TreasureAY)_treasure;

		InitTreasureAYBasic(trea);
		
		InitAdvanceInfo();
	}
	
	public bool IsTreasureGradeMax()
	{
		if(((TreasureAY)_treasure).IsGradeMax())
		{
			_OnClickMain.mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TREASURE_GRADE_UP_WARN_1"));
			return true;
		}
		return false;
	}
	//--------------------------关闭/装备
	private void BtnCloseEvent(GameObject gObj)
	{
		// Advances the close guide step before hiding the panel.
		KCoreManager.GetInst().mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Close);
		ClosePanel();
	}
	
	private void BtnEquiptEvent(GameObject gObj)
	{
		if(_OnClickMain != null)
			_OnClickMain.OnClickTreasureEquiptCallBack(_treasure);
	}
	
	private void BtnIncreaseOpenEvent(GameObject gObj)
	{
		if(IsTreasureLevelMax())
			return;
		
		InitIncreaseFrame();
	}
	
	private void BtnAdvanceEvent(GameObject gObj)
	{
		if(IsTreasureGradeMax())
			return;
		
		OpenAdvanceFrame();
		StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_OK);
	}
	
	//====================================================新手引导=======================================
	public void StartNewGuide(KNewbieTeachManager.KNewbieTeach step)
	{
		// Closes the guide step whose enum value is one below this step before opening this one.
		// Select_1 also needs sCheckForTeach to pass, and OK needs a material with id 13 in
		// _mList.
		KCoreManager.GetInst().mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(step - 1);
		
		GameObject	obj		= null;
		string[]		words		= null;
		bool		isMask		= false;

		switch(step)
		{
			case KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Select_1:
				if(!KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Select_1))
					return;
					
				obj	= btn2.gameObject;
				break;
			case KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_OK:
				if(_mList == null || _mList.Count == 0)
					return;
				
				bool flag	= false;
				for(int i = 0; i < _mList.Count; i++)
				{
					if(_mList[i].id == 13)
					{
						flag = true;
						break;
					}
				}
				if(!flag) return;
					
				obj	= btn1.gameObject;
				break;
			// Close always opens; any step not listed leaves obj null and still reaches
			// TryToOpenNewbieTeach.
			case KNewbieTeachManager.KNewbieTeach.New_Treasure_UpGrade_Close:
				obj	= btnClose.gameObject;
				break;
		}

		KCoreManager.GetInst().mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(step, words, obj, isMask);
	}
}
