/*
 * Packs an account uid, a server id and a character slot into one decimal number, char_uid, and
 * unpacks it again. The last two digits are the slot, the three digits before them are the server,
 * and the remaining leading digits are the uid.
 */
using UnityEngine;
using LitJson;
using System.Text;

/// <summary>
/// 角色的紀錄
/// </summary>
public class KLoginCharInfo {

    public int uid;
    public int serverID;
    public int charID;
    public long char_uid;

    /// <summary>
    /// For example, 123400507 gives uid 1234, serverID 5 and charID 7; this needs at least six
    /// digits, so the uid part is not empty.
    /// </summary>
    public static KLoginCharInfo DecodeInfo ( long char_uid ) {
        KLoginCharInfo gotInfo = new KLoginCharInfo();
        gotInfo.char_uid = char_uid;
        string strChar_uid = string.Empty + char_uid;
        gotInfo.uid = int.Parse( strChar_uid.Substring( 0, strChar_uid.Length - 5 ) );
        gotInfo.serverID = int.Parse( strChar_uid.Substring( strChar_uid.Length - 5, 3 ) );
        gotInfo.charID = int.Parse( strChar_uid.Substring( strChar_uid.Length - 2, 2 ) );

        return gotInfo;
    }    // DecodeInfo ()

    // 傳入uid, serverId, charId換算Char_uid
    public static KLoginCharInfo EncodingInfo ( int uid, int server_id, int charID ) {
        KLoginCharInfo encoded = new KLoginCharInfo();
        encoded.uid = uid;
        encoded.serverID = server_id;
        encoded.charID = charID;
        StringBuilder encodedBuilder = new StringBuilder();
        encodedBuilder.Append( uid );
        // The server id is padded to three digits and a slot below 10 gets a leading zero, for
        // example uid 1234, server 5, slot 7 gives 123400507.
        encodedBuilder.Append( KUtil.GetFillZeroNumber( server_id, 3 ) );
        if ( charID < 10 ) {
            encodedBuilder.Append( "0" );
            encodedBuilder.Append( charID );
        } else {
            encodedBuilder.Append( charID );
        }
        encoded.char_uid = long.Parse( encodedBuilder.ToString() );
        Debug.Log( "Encode CharInfo,  uid : " + encoded.uid + ", sid:" + encoded.serverID +
                ",char id:" + encoded.charID );
        return encoded;
    }    // EncodingInfo

    public void CreateCharUID ( int select_charID ) {
        charID = select_charID;
        CreateCharUID();
    }    // CreateCharUID()

    /// <summary>
    /// Recomputes char_uid from the current uid, serverID and charID fields.
    /// </summary>
    public void CreateCharUID () {
        char_uid = EncodingInfo( uid, serverID, charID ).char_uid;
    }    // CreateCharUID()

}    // class KLoginCharInfo
