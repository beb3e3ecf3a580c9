/*
 * Shows chat text in one label and overlays emoji objects on it. Awake derives, from the label's x
 * scale and the font size, a run of spaces wide enough for one emoji, plus offsets for placing
 * each emoji. The string AddChatContent replaces the label text, destroys earlier emoji clones and
 * rebuilds them from "[/...]" markers. The KChatContent overload instead appends a line of time,
 * name and message. _mEmois holds the clones so the next string call can remove them.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class KChatWindowManager : MonoBehaviour {

	public UILabel mLabel_chatContentWindow;

    Vector2 _mSpaceSize;//空白的大小
    float _mFontSize = 0f;
    float _Emoi_LineYOff = 0f;
    float _xSizeOff = 0f;

    string _mEmoiSpace = string.Empty;
    public int mEmoiSize = 30;
    List<GameObject> _mEmois = new List<GameObject>();

    void Awake()
    {
        // The label's x scale serves as the font size for every width conversion below.
        _mFontSize = mLabel_chatContentWindow.transform.localScale.x;
        int size =  4;
        // The space count is 4 plus the emoji size measured in scaled characters, truncated; for
        // mEmoiSize 30 and scale 20 that is 4 + 1 = 5 spaces.
        float mSpaceChar = (float)mEmoiSize / _mFontSize;
        size += (int)mSpaceChar;
        _mEmoiSpace = string.Empty;
        for (int i = 0; i < size; i++)
        {
            _mEmoiSpace += " ";
        }

        if (_mFontSize > mLabel_chatContentWindow.font.size)
        {
            // When the label is scaled above the font's own size, half the difference becomes a
            // horizontal shift, which is also added to the vertical offset below.
            _xSizeOff = (_mFontSize - mLabel_chatContentWindow.font.size) * 0.5f;
        }


        _Emoi_LineYOff = (mEmoiSize - mLabel_chatContentWindow.font.size) * 0.5f + _xSizeOff;
        // Printed width of the space run in font units; it is multiplied by the scale whenever it
        // advances an emoji's x position.
        _mSpaceSize = mLabel_chatContentWindow.font.CalculatePrintedSize(_mEmoiSpace, true, UIFont.SymbolStyle.None);
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Clear()
    {
        this.mLabel_chatContentWindow.text = string.Empty;
    }

    /// <summary>
    /// 增加聊天的消息 to  聊天視窗
    /// </summary>
    /// <param name="processStr"></param>
    public void AddChatContent(string processStr){
        mLabel_chatContentWindow.text = string.Empty;
        foreach (GameObject old in _mEmois)
        {
            if (old != null) Object.Destroy(old);
        }
        _mEmois.Clear();
        // The template is found by name on every call, and clones are parented next to it.
        GameObject mEmoiBase = GameObject.Find("EmoiBase");
		initEmoiPosition (ref processStr, mEmoiBase);
    }

	private void initEmoiPosition(ref string processStr,GameObject mEmoiBase){
        StringBuilder sb = new StringBuilder();
        int dir, lastIndex;
        lastIndex = 0;
        float lastLen = 0f;

        //可以辨別出有幾個 表情
        while ((dir = processStr.IndexOf("[/", lastIndex)) != -1)
        {
            // Text before the marker is kept, and the marker from "[/" to "]" is replaced by the
            // space run. For "hi[/01]yo", the segment is "hi" and closeIndex is 6; the label gets
            // "hi", the space run and "yo", with one emoji placed after "hi".
            string sayStr = processStr.Substring(lastIndex, dir - lastIndex);
            int closeIndex = processStr.IndexOf("]",dir);
            // An unclosed marker ends the scan, and the tail appended below then includes the "[/"
            // text as typed.
            if (closeIndex == -1) break;
            lastIndex = closeIndex;
            int emoiLen = lastIndex - dir - 2;
            string sEmoi = processStr.Substring(dir + 2, emoiLen);
            GameObject emoi = (GameObject)Object.Instantiate(mEmoiBase);
            _mEmois.Add(emoi);
            emoi.transform.parent = mEmoiBase.transform.parent;
            emoi.transform.localScale = new Vector3(mEmoiSize, mEmoiSize);

            Vector3 sEmoi_pos = emoi.transform.localPosition;

            Vector2 strSpaceSize = mLabel_chatContentWindow.font.CalculatePrintedSize(sayStr, true, UIFont.SymbolStyle.None);
            // x is this segment's scaled width plus lastLen, the scaled width of all earlier
            // segments and their space runs.
            float x = (strSpaceSize.x * _mFontSize) + lastLen;

            float y_fix = 0f;

            sEmoi_pos.x = mLabel_chatContentWindow.transform.localPosition.x + x + _xSizeOff;
            // Every emoji gets the same y, so the positions match only text that stays on one
            // line.
            sEmoi_pos.y = (mLabel_chatContentWindow.transform.localPosition.y - _Emoi_LineYOff + y_fix);
            sEmoi_pos.z = 1f;
            emoi.transform.localPosition = sEmoi_pos;

            float emoiSpaceSize = ((strSpaceSize.x + _mSpaceSize.x) * _mFontSize);
            lastLen += emoiSpaceSize;

            sb.Append(sayStr);
            sb.Append(_mEmoiSpace);
            // Steps past "]" so the next search and the tail both start after the marker.
            lastIndex = lastIndex + 1;
        }

        //防止最後的 一句話要被截掉
        if (lastIndex <= processStr.Length)
        {
            // After a marker that ends the string, lastIndex equals Length and Substring returns
            // an empty tail.
            sb.Append(processStr.Substring(lastIndex));
        }

        Debug.Log("str:" + sb.ToString());
        this.mLabel_chatContentWindow.text = sb.ToString();
	}



    /// <summary>
    /// 增加聊天的消息 to  聊天視窗
    /// </summary>
    /// <param name="content"></param>
    public void AddChatContent(KChatContent content){
        // Unlike the string overload, this appends a newline-terminated line and leaves existing
        // text and emoji clones in place.
        this.mLabel_chatContentWindow.text += (this.decodeChatContent(content)+"\n");
    }


    /// <summary>
    /// 把聊天的配置 解析出來
    /// </summary>
    /// <param name="content"></param>
    /// <remarks> 時間|玩家名稱:內容 </remarks>
    /// <returns></returns>
    public string decodeChatContent(KChatContent content){
        StringBuilder sb = new StringBuilder();
 
        // The epoch is converted to local time first, so the resulting clock time is in the
        // device's time zone.
        System.DateTime dtStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // Appending seven zeros to dateTS multiplies it by 10,000,000, turning seconds into ticks;
        // for example, 60 becomes 600000000 ticks, one minute past the epoch.
        long ticksSince1970 = long.Parse(content.dateTS + "0000000");
        System.TimeSpan toNow = new System.TimeSpan(ticksSince1970);

        System.DateTime dt = dtStart.Add(toNow);
        // "T" is the current culture's long time pattern, so only the time of day is shown, not
        // the date.
        string timeStr = System.String.Format("{0:T}",dt);

        //xxxx.xx 時間
        sb.Append(timeStr);

        sb.Append("|");
        //玩家名稱
        sb.Append(content.nickName);
        sb.Append(":");
        //內容
        sb.Append(content.message);

        return sb.ToString();
    }
}
