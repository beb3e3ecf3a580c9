/*
 * Bit and hash helpers: an int is split into, or rebuilt from, a 32-entry bool array in which
 * index i is bit i (least significant first). A single bit can be set or cleared, and bytes can be
 * hashed into hex text.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class KDataUtil
{

    public static bool[] sDecodeIntData(int intData)
    {
        bool[] booldata = new bool[32];
        for (int bitIdx = 0; bitIdx < booldata.Length; bitIdx++)
        {
            int result = (intData >> bitIdx) & 1;
            booldata[bitIdx] = (result > 0);
        }

        return booldata;
    }
    public static int sDecodeBoolArr2Integer(bool[] data)
    {
        int intData = 0;

        for (int bitIdx = 0; bitIdx < data.Length; bitIdx++)
        {
            // The index is taken modulo 32, so arrays longer than 32 fold back onto the low bits
            // with OR; e.g. {true,false,true} gives 5.
            intData |= ((data[bitIdx] ? 1 : 0) << (bitIdx % 32));
        }

        return intData;
    }

    public static int sEncodingIntData(int intData, int idx, bool flag)
    {
        int tmp = 1;
        // Example: intData 5, idx 1, flag true gives 7; flag false with idx 0 gives 4.
        tmp <<= idx;

        if (flag)
        {
            intData |= tmp;
        }
        else
        {
            intData &= ~tmp;
        }
        return intData;
    }

    public static string sCreateMD5(byte[] data)
    {
        MD5 md5 = MD5.Create();
        byte[] result = md5.ComputeHash(data);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < result.Length; i++)
        {
            // X2 writes two uppercase hex digits per byte, so an MD5 result is 32 characters.
            sb.Append(result[i].ToString("X2"));
        }

        return sb.ToString();
    }
    public static string GuidTo16String()
    {
        long i = 1;
        foreach (byte b in System.Guid.NewGuid().ToByteArray())
        {
            i *= ((int)b + 1);
        }
        Debug.LogError("tick :" + DateTime.Now.Ticks);
        return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }
}
