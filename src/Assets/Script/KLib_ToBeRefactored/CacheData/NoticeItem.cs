/*
 * Plain notice record with a static decoder. sDecode fills every field from JSON except mNoticeID.
 * It returns null instead of throwing when any read fails, so callers must check for null.
 */
using System;

using LitJson;
using static KGameDefine;



public class NoticeItem
{
    public NoticeType mType;
    public bool mVisible;
    public string mTitle;
    public string mContent;
    public NoticeShowType mShowType;
    public int mDateTS;
    public int mExpiryTS;
    public int mShowTime;
    
    public int mNoticeID;

    public NoticeItem()
    {

    }

    public static NoticeItem sDecode(JsonData data)
    {
        NoticeItem item = new NoticeItem();

        try
        {

            item.mContent = data["content"].toString();
            item.mDateTS = data["date_ts"].toInt();
            item.mExpiryTS = data["expiry_ts"].toInt();
            item.mShowTime = data["show_time"].toInt();
            item.mShowType = (NoticeShowType)data["show_type"].toInt();
            item.mTitle = data["title"].toString();
            item.mType = (NoticeType)data["type"].toInt();
            // Any value above zero counts as visible.
            item.mVisible = data["visible"].toInt() > 0;
        }
        catch (Exception e)
        {
            e.ToString();
            return null;
        }

        return item;
    }

}
