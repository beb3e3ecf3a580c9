/*
 * Holds the mailbox counter from server JSON. It keeps the previous value when the key is absent.
 */
using System;
using UnityEngine;
using LitJson;

public class KCounterCache
{
    public int mMailBox = 0;

    public KCounterCache()
    {
    }

    public void InitByJson(JsonData jsonData)
    {
        string key = "_cnt_mailbox";
        if (jsonData.Contains(key))
        {
            mMailBox = jsonData[key].toInt();
        }
    }
}
