/*
 * Reads entry i of a LitJson room_info array into one spot record, with defaults when the entry
 * has no occupant.
 */
using System;

public class SpotInfo
{
    public string player_name;
    public int player_level;
    public long char_uid;

    //expire_time和protect_time都是在游戏服务器中计算的
    public int expire_time;//英雄占领据点的过期时间
    public int protect_time;
    public int hero_id;
    public int battle_expire;//据点战的过期时间

    /// <summary>
    /// jsonData must contain room_info with index i, and expire_time is read without a presence
    /// check.
    /// </summary>
    public SpotInfo(LitJson.JsonData jsonData, int i)
    {
        expire_time = jsonData["room_info"][i]["expire_time"].toInt();

        // char_uid is checked separately from player_name, so an entry may carry a uid without
        // name fields.
        if (jsonData["room_info"][i].Contains("char_uid"))
        {
            char_uid = jsonData["room_info"][i]["char_uid"].toLong();
        }
        else 
        {
            char_uid = 0;
        }

        // player_name stands for the whole occupant group, so its four sibling keys are then read
        // unchecked.
        if (jsonData["room_info"][i].Contains("player_name"))
        {
            player_name = jsonData["room_info"][i]["player_name"].toString();
            player_level = jsonData["room_info"][i]["player_level"].toInt();
            protect_time = jsonData["room_info"][i]["protect_time"].toInt();
            hero_id = jsonData["room_info"][i]["hero_id"].toInt();
            battle_expire = jsonData["room_info"][i]["battle_expire"].toInt(); 
        }
        else
        {
            player_name = string.Empty;
            player_level = -1;
            protect_time = 0;
            hero_id = -1;
            battle_expire = 0;
        }
    }
}
