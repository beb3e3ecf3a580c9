/*
 * Static store of LitJson documents keyed by name, with hero data read by index from the
 * "HeroData" entry.
 */
using System.Collections.Generic;

public class SKDataManager  {

	public static Dictionary<string, LitJson.JsonData> dictJson = new Dictionary<string, LitJson.JsonData>();

	/// <summary>
	/// A name already present keeps its first value and the call returns false.
	/// </summary>
	public static bool SetJosnData(string name, LitJson.JsonData jsonData)
	{
		if (!dictJson.ContainsKey(name))
		{
			dictJson.Add(name, jsonData);
			return true;
		}
		return false;
	}

	public static LitJson.JsonData GetHeroData(int heroId)
	{
		return dictJson["HeroData"][heroId];
	}

	public static bool IsJsonContains(string name)
	{
		return dictJson.ContainsKey(name);
	}

	public static void DestroyALL()
	{
	}
}
