/*
 * Converts network payloads. Incoming data goes from base64 to LZMA decompression through
 * KSevenZip to a UTF-8 string. Outgoing data goes from UTF-8 bytes to LZMA compression to base64,
 * wrapped between the two halves of an MD5 string of the compressed bytes.
 */
using System;
using System.Text;

using LitJson;
using SevenZip;

using UnityEngine;

public class XSDataUtil
{
    public XSDataUtil()
    {
    }

    /// <summary>
    /// 解码并解压缩json数据包
    /// </summary>
    public static string sDecodeClientNetData(string strData)
    {
        byte[] inputbase64 = Convert.FromBase64String(strData);
        byte[] inputbyte = KSevenZip.sDecompress( inputbase64 );
        string output = Encoding.UTF8.GetString(inputbyte);
        Debug.Log("Decode Json :" + output);
        return output;
    }

    /// <summary>
    /// 编码之前压缩
    /// </summary>
    public static string sEncodeServerNetData(string strData)
    {
        byte[] inputbyte = Encoding.UTF8.GetBytes(strData);
        byte[] compresseds = KSevenZip.sCompress(inputbyte);
        string md5 = KDataUtil.sCreateMD5(compresseds);
        StringBuilder ret = new StringBuilder();
        // The MD5 string must have at least 32 characters. Its first 16 go before the base64 body
        // and characters 16 to 31 go after it.
        ret.Append(md5.Substring(0, 16));
        ret.Append(Convert.ToBase64String(compresseds));
	ret.Append(md5.Substring(16, 16));
        return ret.ToString();
    }
}
