/*
 * Renders one chat entry as two labels. Init stores the KChatContent, writes the name prefix from
 * GetPreContent into the name label, slides the message label to start after the prefix's measured
 * width, and fills it from GetContentMessage. Clicking the name label dispatches by chat type to
 * an equipment view, a GM mail panel or a replay confirmation; confirming starts a battle replay
 * that returns to the main scene when it ends. Init must run before any click or message method,
 * since they all read _mChatContent.
 */
using UnityEngine;
using System.Text;

/*
 * 一個聊天內容
 * */
public class KChatContentModule : MonoBehaviour
{
    public UILabel label_ChatMessage;//聊了什麼
    public UILabel label_DateAndNickName;//什麼時間 誰
    public KChatContent _mChatContent;
    public KChatRoomManager mChatRoomManager;

	void Start () {
        //將點擊事的偵聽者給了 '名字'
        UIEventListener.Get(label_DateAndNickName.gameObject).onClick = ClickChar;
	}



    public void Init(KChatContent content)
    {
        _mChatContent = content;
        StringBuilder sb = new StringBuilder();

        sb.Append(GetPreContent(true,false));

        //顯示 日期和名稱
        label_DateAndNickName.text = sb.ToString();

        //--------------------------
        float x = label_DateAndNickName.font.CalculatePrintedSize(sb.ToString(), true, UIFont.SymbolStyle.None).x * 26;
        // The prefix width is scaled by 26, and the message label is placed 6 units past the name
        // label's x plus that width, so a longer name pushes the message further right.
        Vector3 msg_pos = label_ChatMessage.transform.localPosition;
        msg_pos.x = label_DateAndNickName.transform.localPosition.x+ x + 6f;
        label_ChatMessage.transform.localPosition = msg_pos;
        //---------------------
        //顯示 聊天內容
        label_ChatMessage.text = GetContentMessage();
    }

    /// <summary>
    /// 用於 '聊天' 所產生的內容 '前置物'
    /// e.g.
    ///   ...2014-09-18 10:56:13 [00ffff]未知男孩:[-]有誰要組隊嗎？
    /// </summary>
    /// <returns> 
    /// e.g.
    ///   2014-09-18 10:56:13未知男孩:
    ///   2014-09-18 10:56:13[00ffff]未知男孩:[-]
    /// </returns>
    /// <param name="insertColor"> 呼叫此函數要不要把 顏色也包進去一起弄 e.g. 18:16未知男孩: or 18:16[00ffff]未知男孩:[-]      </param>
    /// <param name="insertDate"> 要不要有日期</param>
    private string GetPreContent(bool insertColor, bool insertDate)
    {
        StringBuilder sb = new StringBuilder();
        //是否要把 日期 包進去
        if (insertDate)
        {
            string dateStr = KChatContent.sGetDateFromTS(_mChatContent);
            sb.Append(dateStr);
        }
        //是否要 以顏色顯示
        if (insertColor)
        {
            string nameColor = "[00ffff]";//預設用角色顏色
            // GM level 1 entries swap the default name color for the cached GM color; every other
            // type uses the fixed one.
            if(_mChatContent.getChatType() == KGameDefine.GlobalChatType.GM_LV_1){
                //是gm用專屬的gm顏色
                nameColor = ValvaVio_Caches.gmNickNameColor;
            }

            sb.Append(nameColor);
        }

        sb.Append(_mChatContent.nickName);

        if (insertColor)
        {
            // The closing color tag is added only when an opening one was, so the color markup
            // stays balanced.
            sb.Append(":[-]");
        }
        else
        {
            sb.Append(":");
        }
        return sb.ToString();
    }

    /// <summary>
    ///  xxxx:氣餒~~~需要五夫長~~
    /// </summary>
    /// <returns> 角色說的話顏色</returns>
    public string GetContentMessage()
    {
        StringBuilder sb = new StringBuilder();
        // GM messages get a color prefix, and battle replay shares get a colored tag before the
        // text and a colored hint after it; other types return the bare message.
        switch (_mChatContent.getChatType())
        {
            case KGameDefine.GlobalChatType.GM_LV_1:
                sb.Append(ValvaVio_Caches.gmTextColor);
                break;
            case KGameDefine.GlobalChatType.ShareBattleReplay:
                sb.Append(ValvaVio_Caches.battleReplayTextColor).Append("[战报分享][-]");
            break;
        }

        //添加內容
        sb.Append(_mChatContent.message);

        switch (_mChatContent.getChatType())
        {
            case KGameDefine.GlobalChatType.ShareBattleReplay:
                sb.Append(ValvaVio_Caches.battleReplayTextColor+"(点击观看)[-]");
                break;
        }
        return sb.ToString();
    }

    public string GetFullMessage()
    {
        StringBuilder sb = new StringBuilder();

        // Uses the same prefix and body that Init shows, joined into one string with no date.
        sb.Append(GetPreContent(true, false));
        sb.Append(GetContentMessage());

        return sb.ToString();
    }

    private void ClickChar(GameObject obj)
    {
        switch (_mChatContent.getChatType())
        {
            case KGameDefine.GlobalChatType.Normal:
                mChatRoomManager.mEquipViewScript.InitEquipView(_mChatContent.char_uid, EquipViewScript.ButtonType.AddFriend);
                break;
            case KGameDefine.GlobalChatType.GM_LV_1:
                // The char_uid is cast to int for the GM mail panel.
                mChatRoomManager.sendEmailToGMPanel.OpenPanel((int)_mChatContent.char_uid);
                break;
            case KGameDefine.GlobalChatType.ShareBattleReplay:
                {
                    string str = "确认播放战报吗？";
                    // PlayBattleReplay runs on confirm, and Null, which does nothing, runs on
                    // cancel.
                    KCoreManager.sGetConnectPanel().messageDialog.Show(str, PlayBattleReplay, Null);
                    break;
                }
        }
    }

    void PlayBattleReplay()
    {
        // Replays the battle identified by plusIntData. BattleEndProc is the end callback; it
        // ignores its argument and reloads the main scene through the loading flow.
        SKBattleDataManager.StartReplay(KCoreManager.sGetConnectPanel(),_mChatContent.plusIntData,BattleEndProc);
    }

    public void BattleEndProc(object obj)
    {
        KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, (KLoadingDataLoader)null, new KNetLoader_ToMainScene());
    }
    public void Null()
    {
        
    }
}
