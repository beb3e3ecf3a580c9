/*
 * Maps battle frames to values in a dictionary and converts them to and from
 * frame,value;frame,value text. The static instance is whichever object was built most recently,
 * or one created on first use. The static sAddData and sSetData methods work on that instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class SKBattleActionData {
	public const int AY_NONE = -1;

	private static SKBattleActionData _inst = null;

	public Dictionary<int , int> data;
	public SKBattleActionData() {
		data = new Dictionary<int , int>();
		_inst = this;
	}
	public SKBattleActionData(string str) {
		data = new Dictionary<int, int>();
		// Splits on the same separators DataToString writes. A frame that repeats in str makes
		// Dictionary.Add throw.
		int[][] data_arr = SKUtils.ExplodeEx(";" , "," , str);
		for (int i = 0 ; i < data_arr.Length ; i++) {
			data.Add(data_arr[i][0] , data_arr[i][1] );
		}
		_inst = this;
	}

	public int GetData(int frame) {
		if (! data.ContainsKey(frame)) {
			// -1 for an unrecorded frame, the same value as AY_NONE.
			return (-1);
		}
		return (data[frame]);
	}

	public bool ContainData(int frame) {
		return (data.ContainsKey(frame));
	}
	

	public string DataToString() {
		if (data.Count == 0) {
			return (null);
		}
		string rt = string.Empty;

		foreach (KeyValuePair<int , int>pair in data) {
			rt += pair.Key + "," + pair.Value + ";";
		}
		// For example, {10:2, 25:1} builds 10,2;25,1; and then drops the trailing ;. Pairs appear
		// in the dictionary's enumeration order.
		return (rt.Remove(rt.Length - 1));
	}


	public static SKBattleActionData GetInst() {
		if (_inst == null) {
			_inst = new SKBattleActionData();
		}
		return (_inst);
	}

	public static void sRelease() {
		_inst = null;
	}

	/// <summary>
	/// Only inserts frames not yet recorded, returning false otherwise. sSetData, by contrast, only
	/// changes frames that already exist.
	/// </summary>
	public static bool sAddData(int frame , int level) {
		if (GetInst().data.ContainsKey(frame)) {
			return (false);
		}
		GetInst().data.Add(frame , level);
		return (true);
	}

	public static bool sSetData(int frame , int level) {
		if (GetInst().data.ContainsKey(frame)) {
			GetInst().data[frame] = level;
			return (true);
		}
		return (false);
	}
}
