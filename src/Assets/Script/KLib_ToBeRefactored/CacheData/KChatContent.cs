
/// <summary>
/// Holds one chat message with its sender id, nickname, timestamp, chat-type flag and an extra
/// integer; sCreate stores null text or nickname as empty strings.
/// </summary>
public class KChatContent
{
    public long char_uid;
    public string message;
    public int dateTS;
    public string nickName;
    public int flag; // KGameDefine.GlobalChatType
    public int plusIntData; // e.g. battle replay id

    public static KChatContent sCreate(long uid, string text, int date_ts, string nick, int flag, int plus_data)
    {
        KChatContent content = new KChatContent();
        content.char_uid = uid;
        content.message = text ?? string.Empty;
        content.dateTS = date_ts;
        content.nickName = nick ?? string.Empty;
        content.flag = flag;
        content.plusIntData = plus_data;
        return content;
    }

    public KGameDefine.GlobalChatType getChatType()
    {
        // This is a plain cast, so a flag outside the enum's named values comes back unchanged.
        return (KGameDefine.GlobalChatType)flag;
    }

    public static string sGetDateFromTS(KChatContent content)
    {
        return KDateUtil.sGetSKFormatedDate(content.dateTS);
    }
}
