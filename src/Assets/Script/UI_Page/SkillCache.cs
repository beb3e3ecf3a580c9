/*
 * Holds skill ownership parsed from "id,level;id,level" strings. GetSkillDataFromNet rebuilds the
 * owned table, resets the expert entries and reads slot and free counts. GetTempNewDataFromNet
 * does the same for the temporary tables. SkillSlotStr2Int turns a slot string into a SLOT_MAX
 * array shaped by slotNum, so it depends on GetSkillDataFromNet having set slotNum.
 */
using System;
using LitJson;

/***
 * 技能系统信息数据管理
***/
public class SkillCache : KCacheBase
{
	/// <summary>
	/// TABEL_MAX bounds skill ids, EXPERT_MAX sizes the expert arrays, and SLOT_MAX sets the length
	/// SkillSlotStr2Int returns.
	/// </summary>
	public const int TABEL_MAX = 40;
	public const int EXPERT_MAX = 4;
	public const int SLOT_MAX = 7;
	
	public int[] skillTable;
	public int[] skillExpert;
	
	public int[] tempNewTable;
	public int[] tempNewExpert;
	
	public int slotNum;
	public int freeNum;
	
	public SkillCache()
	{
		skillTable = new int[TABEL_MAX];
		skillExpert = new int[EXPERT_MAX];
		
		tempNewTable = new int[TABEL_MAX];
		tempNewExpert = new int[EXPERT_MAX];
	}
	
	public override void UpdateComponets()
	{
	}
	
	#region 技能系统数据初始化
	public void GetSkillDataFromNet(JsonData jsonData)
	{
		char[] splitChar = new char[]{','};
		// A fresh array filled with -1 means any id missing from the string reads as not owned.
		skillTable = new int[TABEL_MAX];
		for (int i = 0; i < skillTable.Length; i++) {
			skillTable[i] = -1;
		}
		
		string _skillTable = jsonData["skill_table"].toString();
		_skillTable = _skillTable.Trim();

		if (_skillTable.Length > 0) {
			string[] skillTableSplit = _skillTable.Split(';');
			for (int i=0; i<skillTableSplit.Length; ++i) {
				string[] itemSplit = skillTableSplit[i].Split(splitChar);
				// Each id must lie in 0..TABEL_MAX-1. For example, "3,2;7,1" sets skillTable[3]=2
				// and skillTable[7]=1.
				int _id = int.Parse(itemSplit[0]);
				int _level = int.Parse(itemSplit[1]);
				skillTable[_id] = _level;
			}
		}

		// Every expert entry is set to -1 on each call.
		for (int i = 0; i < skillExpert.Length; i++) {
			skillExpert[i] = -1;
		}
		
		
		string _skillExpert = jsonData["skill_expert"].toString();
		_skillExpert = _skillExpert.Trim();
		
		if (jsonData.Contains("slot_num")) {
			slotNum = jsonData["slot_num"].toInt();
		}
		
		if (jsonData.Contains("free_num")) {
			freeNum = jsonData["free_num"].toInt();
		}

		mReloadFlag = false;
	}
	#endregion

	#region 技能系统数据初始化 ：领取免费抽取技能数据
	/// <summary>
	/// Same parsing as GetSkillDataFromNet, but into the temporary tables. Only freeNum is shared
	/// with the main data, and slotNum is left unchanged.
	/// </summary>
	public void GetTempNewDataFromNet(JsonData jsonData)
	{
		char[] splitChar = new char[]{','};
		tempNewTable = new int[TABEL_MAX];
		for (int i = 0; i < tempNewTable.Length; i++) {
			tempNewTable[i] = -1;
		}
		
		string _skillTable = jsonData["skill_table"].toString();
		_skillTable = _skillTable.Trim();
		
		if (_skillTable.Length > 0) {
			string[] skillTableSplit = _skillTable.Split(';');
			for (int i=0; i<skillTableSplit.Length; ++i) {
				string[] itemSplit = skillTableSplit[i].Split(splitChar);
				int _id = int.Parse(itemSplit[0]);
				int _level = int.Parse(itemSplit[1]);
				tempNewTable[_id] = _level;
			}
		}
		
		for (int i = 0; i < tempNewExpert.Length; i++) {
			tempNewExpert[i] = -1;
		}
		
		
		string _skillExpert = jsonData["skill_expert"].toString();
		_skillExpert = _skillExpert.Trim();
		
		if (jsonData.Contains("free_num")) {
			freeNum = jsonData["free_num"].toInt();
		}
	}
	#endregion

	#region
	public int[] SkillSlotStr2Int(string str_data)
	{
		int[] numArray = new int[SLOT_MAX];
		
		// For "-1" or null, the first slotNum entries become -1 (empty) and the rest become -99
		// (locked). With slotNum 3 the result is [-1,-1,-1,-99,-99,-99,-99].
		if (str_data == "-1" || str_data == null) {
			for (int i = 0; i < numArray.Length; i++) {
				if (i < slotNum) {
					numArray[i] = -1; //默认值
				} else {
					numArray[i] = -99; //解锁对应栏位
				}
				
			}
		} else {
			string[] dataEach = str_data.Split(';');
			char[] splitChar = new char[]{','};
			for (int i = 0; i < numArray.Length; i++) {
				if (i < dataEach.Length) {
					if (i < slotNum) {
						// Keeps only the first number of each "a,b" entry. Present entries past
						// slotNum become -1, and positions past the string's entries become -99.
						// For example, "5,2;9,1" with slotNum 3 gives [5,9,-99,-99,-99,-99,-99].
						numArray[i] = int.Parse(dataEach[i].Split(splitChar)[0]);
					} else {
						numArray[i] = -1;
					}
				} else {
					numArray[i] = -99; //解锁对应栏位
				}
			}
		}
		
		return numArray;
	}
	#endregion
}
