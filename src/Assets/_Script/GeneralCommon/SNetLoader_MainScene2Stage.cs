/*
 * Loader for the GAME_MISSION net action. On success, it rebuilds MissionScript stage progress
 * from the server JSON and then fills the character caches. On failure, it logs out to the login
 * panel. Each stage entry is first reset to defaults sized from the game data tables, and then
 * overwritten for the stages listed in star_data.
 */
using UnityEngine;
using LitJson;
using socks_protocol_2;
public class SNetLoader_MainScene2Stage : KLoadingNetLoader {
	bool mIsFinished;
	public NetAction GetNetActionID() {
		return NetAction.GAME_MISSION;
	}
	public NetConnectSuccesCallback GetConnectSuccessCallback() {
		return SuccessProc;
	}
	public CommCallback GetConnectFailedCallback() {
        return FailedProc;
	}
	/// <summary>
	/// A null return means this action sends no extra request data.
	/// </summary>
	public GetNetActionData GetNetActionData() {
		return null;
	}
	public bool IsNetProcFinish() {
		return mIsFinished;
	}
    
	private void FailedProc() {
		XSPlatform_SDK_Manager.sLogOut("null", KLoginManager.InitPanel.LOGIN, false);
	}
    
	private void SuccessProc(JsonData jsonData) {
		MissionScript.nowMyMaxStage = jsonData["stage"].toInt();
		MissionScript.nowMyMaxMission = jsonData["mission"].toInt();
		MissionScript.nowMyMaxEliteStage = jsonData["elite_stage"].toInt(); 
		int vip_level = ValvaVio_Caches.sKCharInfo.mVipLevel;
		// The array is allocated once, with one entry per star reward table row, and is reused on
		// later calls; the loop below replaces every entry.
		if(null == MissionScript.starRewardData) {
			MissionScript.starRewardData = new StarRewardData[KGameData.sJSData_StartReward.Count];		
		}
		
		for(int i=0;i<MissionScript.starRewardData.Length;i++){
			MissionScript.starRewardData[i] = new StarRewardData();
			MissionScript.starRewardData[i].star_num = 0;
			// By default, a stage gets the full elite allowance given by the VIP table for the
			// character's current VIP level.
			MissionScript.starRewardData[i].elite_challenge_num = KGameData.sJSData_VipData[vip_level]["elite_num"].toInt();
			int reward_cnt = KGameData.sJSData_StartReward[i].Count;
			MissionScript.starRewardData[i].reward_got_arr = new bool[reward_cnt];
            for (int j = 0; j < reward_cnt; j++)
            {
				MissionScript.starRewardData[i].reward_got_arr[j] = false;
			}
			
			//初始化hard_mark
			int mission_cnt = KGameData.sJSData_MissionData[i]["missions"].Count;
			MissionScript.starRewardData[i].hard_mark_arr = new bool[mission_cnt];
            for (int j = 0; j < mission_cnt; j++)
            {
				MissionScript.starRewardData[i].hard_mark_arr[j] = false;
			}
		}
		
		
		
		JsonData star_data_arr = jsonData["star_data"];
        for (int i = 0; i < star_data_arr.Count; i++)
        {
			// Each star_data entry names its own stage, and that number is used directly as the
			// index into starRewardData.
			int stage = star_data_arr[i]["stage"].toInt();
			MissionScript.starRewardData[stage].star_num = star_data_arr[i]["star_num"].toInt();
			// Remaining elite challenges equal the VIP allowance minus the server's used count,
			// e.g. 5 - 2 = 3.
			MissionScript.starRewardData[stage].elite_challenge_num = KGameData.sJSData_VipData[vip_level]["elite_num"].toInt()
				- star_data_arr[i]["elite_num"].toInt();
			
			// reward is a bitmask, where bit j means reward j has been claimed; e.g. 5 (binary
			// 101) marks entries 0 and 2 as true.
			int reward = star_data_arr[i]["reward"].toInt();
            for (int j = 0; j < MissionScript.starRewardData[stage].reward_got_arr.Length; j++)
            {
                int reward_mark = 1 << j;
                if ((reward & reward_mark) == 0)
                {
					MissionScript.starRewardData[stage].reward_got_arr[j] = false;
				}
                else
                {
					MissionScript.starRewardData[stage].reward_got_arr[j] = true;
				}
			}
            // hard_mark is read as a string with one character per mission: '0' gives false and
            // any other character gives true.
            char[] hard_mark_arr = (star_data_arr[i]["hard_mark"].toString()).ToCharArray();
            for (int j = 0; j < MissionScript.starRewardData[stage].hard_mark_arr.Length; j++)
            {
                if (hard_mark_arr[j] == '0')
                {
					MissionScript.starRewardData[stage].hard_mark_arr[j] = false;
				}
                else
                {
					MissionScript.starRewardData[stage].hard_mark_arr[j] = true;
				}
			}
		}
		
		//刷新已经获得的星级奖励
		string reward_data_str = jsonData["reward_data"].toString();
        MissionScript.nowGotReward = null;
        if (reward_data_str.Length > 0)
        {
			string[] tempreward = reward_data_str.Split(',');
			MissionScript.nowGotReward = new int[tempreward.Length];
            for (int i = 0; i < tempreward.Length; i++)
            {
				MissionScript.nowGotReward[i] = int.Parse(tempreward[i]);			
			}
		}
		
		// The finished flag is set before the character caches are filled from the same JSON.
		mIsFinished = true;
        
		ValvaVio_Caches.sGlobalChatChannelCache.InitByJsonData(jsonData);
		ValvaVio_Caches.sKCharInfo.InitByJsonData(jsonData);
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        // skill_hint_flat is optional; when it is absent, sSkillHintFlag keeps its previous value.
        if (jsonData.Contains("skill_hint_flat"))
        {
            ValvaVio_Caches.sSkillHintFlag = jsonData["skill_hint_flat"].toInt();
        }
	}

}
