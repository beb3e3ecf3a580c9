/*
 * Tracks pet food slots. InitPet builds the slot array once from PET_FOOD_NUM and then marks the
 * slots named in "foodArray" with cooldown, selection and a local timestamp. GetFeedCDTime and
 * GetEnableSlotsNum read that array, so InitPet must run before them because petFood is null until
 * then.
 */
using System;
using LitJson;

/***
 * 宠物系统数据管理
***/
public class PetCache : KCacheBase
{
	public PetFood[] petFood;
	public int foodExp;
	bool mIsInited;
	
	public PetCache()
	{
	}
	
	public override void UpdateComponets()
	{
	}

	#region 宠物系统信息初始化
	public void InitPet(JsonData jsonData)
	{
		if(!mIsInited)
		{
			int foodNum = KGameData.sJsObjData_GameStaticValues["PET_FOOD_NUM"].toInt();
			petFood = new PetFood[foodNum];
			for(int i = 0;i < petFood.Length; i ++)
			{
				petFood[i] = new PetFood();
			}
			mIsInited = true;
		}
		if(jsonData.Contains("foodExp"))
		{
			foodExp = jsonData["foodExp"].toInt();
		}
		if(jsonData.Contains("foodArray"))
		{
			int num = jsonData["foodArray"].Count;
			for(int i = 0; i < num; i ++)
			{
				// Stops once PET_FOOD_NUM entries have been read. The slot written is chosen by
				// food_id, not by i.
				if(i > KGameData.sJsObjData_GameStaticValues["PET_FOOD_NUM"].toInt()-1)
				{
					break;
				}
				int index = jsonData["foodArray"][i]["food_id"].toInt();
				// Slots not listed keep their earlier state. Nothing here ever sets enable back to
				// false.
				petFood[index].enable = true;
				if(jsonData["foodArray"][i].Contains("cd_time"))
				{
					petFood[index].cd_time = jsonData["foodArray"][i]["cd_time"].toInt();
				}else{
					petFood[index].cd_time = 0;
				}
				
				if(jsonData["foodArray"][i].Contains("selected_food"))
				{
					petFood[index].selected_food = jsonData["foodArray"][i]["selected_food"].toInt();
				}else{
					petFood[index].selected_food = 0;
				}
				// Records when cd_time was received, which GetFeedCDTime uses as its start point.
				petFood[index].get_time = XSGameUtil.sGetNowTimestamp();
			}
		}
		mReloadFlag = false;
	}
	#endregion
	
	public int GetFeedCDTime(int food_id)
	{
		int now = XSGameUtil.sGetNowTimestamp();
		// Gives the remaining seconds. For example, cd_time 300 received at 1000 with now at 1100
		// gives 200. The result goes negative once the cooldown has passed.
		return (petFood[food_id].cd_time - (now - petFood[food_id].get_time));
	}
	
	public int GetEnableSlotsNum()
	{
		int num = 0;
		for(int i = 0; i < petFood.Length; i ++)
		{
			if(petFood[i].enable)num ++;
		}
		return num;
	}
}
public class PetFood
{
	public bool enable;
	public int get_time;
	public int cd_time;
	public int selected_food;
	public PetFood()
	{
		enable = false;
		get_time = 0;
		cd_time = 0;
		selected_food = 0;
	}
}
