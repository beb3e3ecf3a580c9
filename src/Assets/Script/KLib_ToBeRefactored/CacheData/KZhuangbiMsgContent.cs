/*
 * Decodes one message entry, its text and date timestamp, from JSON. It returns null if any field
 * read throws.
 */
using System;
using LitJson;

public class KZhuangbiMsgContent
{
    public string mMessage;
    public int mDateTS;

    public KZhuangbiMsgContent()
    {

    }

    public static KZhuangbiMsgContent sDecode(JsonData data)
    {
        KZhuangbiMsgContent item = new KZhuangbiMsgContent();

        try
        {

            item.mMessage = data["message"].toString();
            item.mDateTS = data["date_ts"].toInt();
        }
        catch (Exception e)
        {
            e.ToString();
            return null;
        }

        return item;
    }

}
