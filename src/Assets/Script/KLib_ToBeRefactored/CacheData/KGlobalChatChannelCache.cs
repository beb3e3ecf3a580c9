/*
 * Carries global chat messages from server JSON into the attached chat room manager.
 * InitByJsonData builds a pending list and immediately calls UpdateComponets. If a manager is
 * attached, the pending list is handed over once and then set to null. Later updates only refresh
 * the chat bar text until the next InitByJsonData. With no manager attached, the pending list
 * stays until one is attached or new data replaces it.
 */
using System.Collections.Generic;

using LitJson;
using UnityEngine;

public class KGlobalChatChannelCache : KCacheBase
{
    List<KChatContent> mChatContentsArr = new List<KChatContent>();

    public KChatRoomManager mChatRoomManager = null;

    public int GetLastChatContentTS()
    {
        if (mChatRoomManager != null)
        {
            return mChatRoomManager.GetLastChatContentDataTS();
        }

        return 0;
    }

    public void InitByJsonData(JsonData jsonData)
    {
        mChatContentsArr = CreateChatContentArr(jsonData);
        UpdateComponets();
    }

    public override void UpdateComponets()
    {
        if (mChatRoomManager != null)
        {
            if (mChatContentsArr != null)
            {
                mChatRoomManager.AddNewMessageContent(mChatContentsArr);
                // Clearing the list here stops the same messages from being added again on the
                // next update.
                mChatContentsArr = null;
            }
            else
            {
                mChatRoomManager.UpdateChatBarText();
            }
        }
    }

    public override void ClearAssignGameObject()
    {
        mChatRoomManager = null;
    }

    List<KChatContent> CreateChatContentArr(JsonData jsonData)
    {
        // Stays null when gmsg_num is zero or less. UpdateComponets then treats that as nothing
        // new and only refreshes the bar text.
        List<KChatContent> l_contents = null;
        int cnt = jsonData["gmsg_num"].toInt();
        Debug.Log("Global Send Global Num : " + cnt);
        if (cnt > 0)
        {
            l_contents = new List<KChatContent>();
            LitJson.JsonData jsArr = jsonData["msg_arr"];
            // Exactly gmsg_num entries are read, so msg_arr must hold at least that many.
            for (int i = 0; i < cnt; ++i)
            {
                string text = jsArr[i]["msg"].toString();
                string nick = jsArr[i]["nick_name"].toString();
                long uid = jsArr[i]["char_uid"].toLong();
                int date_ts = jsArr[i]["date_ts"].toInt();
                int flag = jsArr[i]["flag"].toInt();
                int plus_data = jsArr[i]["plus_int_data"].toInt();
                KChatContent content = KChatContent.sCreate(uid, text, date_ts, nick, flag, plus_data);
                l_contents.Add(content);
            }
        }

        return l_contents;
    }

}
