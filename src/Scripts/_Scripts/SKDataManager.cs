using System.Collections.Generic;

public class SKDataManager  {

	public static Dictionary<string, CYRORIA.JsonData> dictJson = new Dictionary<string, CYRORIA.JsonData>();

	public static bool SetJosnData(string name, CYRORIA.JsonData jsonData)
	{
		if (!dictJson.ContainsKey(name))
		{
			dictJson.Add(name, jsonData);
			return true;
		}
		return false;
	}

	public static CYRORIA.JsonData GetHeroData(int heroId)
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
