/*
 * Server list entry. Init reads name, status and id. It sets hideForTS only when need_hide_for_ts
 * is present, otherwise keeping the earlier value.
 */
using System;
using LitJson;
using static KGameDefine;

public class ServerInfo
{
    public string mName;
    public ServerStatus mStatus;
    public int mServerID_InDB;

    public int hideForTS;

    public ServerInfo()
    {

    }

    public void Init(LitJson.JsonData jsonData)
    {
        mName = jsonData["name"].toString();
        mStatus = (ServerStatus)jsonData["status"].toInt();
        mServerID_InDB = jsonData["id"].toInt();

        string key = "need_hide_for_ts";
        if (jsonData.Contains(key))
            hideForTS = jsonData[key].toInt();
    }
}
