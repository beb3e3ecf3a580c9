/*
 * Keeps the server's translate and upgrade counters, read from a nested "forgeCount" object.
 */
using System;
using LitJson;

public class ForgeCountCache : KCacheBase
{
	public int translate_num;
	public int up_num;
	
	public ForgeCountCache()
	{
		translate_num = 0;
		up_num = 0;
	}
	
	public override void UpdateComponets()
	{
	}

	#region 转生和强化的次数初始化
	public void InitForgeCount(JsonData jsonData)
	{
		if (jsonData.Contains("forgeCount")) {
			translate_num =  jsonData["forgeCount"]["translate_num"].toInt();
			up_num =  jsonData["forgeCount"]["up_num"].toInt();
		}
		
		// The reload flag is cleared even when "forgeCount" is missing and the counters keep their
		// old values.
		mReloadFlag = false;
	}
	#endregion
}
