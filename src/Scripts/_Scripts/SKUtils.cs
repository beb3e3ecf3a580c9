/*
 * Static helpers that build an asset bundle path inside the application archive, format
 * fixed-point numbers, split and join number strings, fill '#' placeholders, append to a text file
 * and size the UI root.
 */
using UnityEngine;
using System.Text;
using System;
using System.IO;

public class SKUtils {

	public static string GetAssetsPath(string filePath)
	{
		string urlHead = "jar:file://" + Application.dataPath + "!/" + "assets" + "/";
		
		string url = urlHead + "assetbundles/" + filePath;
		return url;
	}

	/// <summary>
	/// 转换缩小100倍的数字。
	/// </summary>
	/// <returns>The scale number.</returns>
	/// <param name="num">Number.</param>
	/// <param name="scaleNum">Scale number.</param>
	public static string ConvertScaleNum(int num, int scaleNum)
	{
		string str = string.Empty;
		str += num/scaleNum;
		//需要显示两位小数
		string mod = (num%scaleNum).ToString();
		// Pads to one digit fewer than scaleNum has. With 100: 1205 gives 12.05, 1250 gives 12.5
		// once trailing zeros are cut, and 1200 leaves nothing and gives 12.
		mod = mod.PadLeft(Math.Max(0, scaleNum.ToString().Length - 1), '0');
		//去掉不必要的尾数项
		int i = mod.Length-1;
		while (mod[i] == '0')
		{
			mod = mod.Remove(i);
			--i;
			if (i < 0) break;
		}
		if (mod.Length > 0)
		{
			str += '.' + mod;
		}
		return str;
	}

	//编码转换(string<int[]), 转换一维数组.
	public static int[] Explode(string separator, string str)
	{
		// Each character of separator splits on its own, and int.Parse throws on any empty or
		// non-numeric piece, such as from "1,,2".
		string[]	arrStr	= str.Split(separator.ToCharArray());
		int[] 		arrInt	= new int[arrStr.Length];
		for (int i	= 0;i	< arrStr.Length; i++)
			arrInt[i]	= int.Parse(arrStr[i]);
		
		return arrInt;
	}
	
	//编码转换(string<float[]), 转换一维数组.
	public static float[] ExplodeFloat(string separator, string str)
	{
		string[]	arrStr	= str.Split(separator.ToCharArray());
		float[] 		arrInt	= new float[arrStr.Length];
		for (int i	= 0;i	< arrStr.Length; i++)
			arrInt[i]	= float.Parse(arrStr[i]);
		
		return arrInt;
	}
	//编码转换(string<int[][]), 转换二维数组.
	public static int[][] ExplodeEx(string sepH, string sepL, string str)
	{
		// Splits on sepH, then each piece on sepL: "1,2;3" with ";" and "," gives [[1,2],[3]].
		string[]	arrStr	= str.Split(sepH.ToCharArray());
		int[][]	 	arrInt	= new int[arrStr.Length][];
		for (int i	= 0;i	< arrStr.Length; i++)
		{
			arrInt[i] = Explode(sepL, arrStr[i]);
		}
		return arrInt;
	}
	//解码转换(int[]<string) 转换一维数组.
	public static string Implode(string separator, int[] arr)
	{
		string str		= string.Empty;
		for (int i		= 0;i	< arr.Length; i++)
		{
			if (i == arr.Length -1)
			{
				str += arr[i].ToString();
			}else{
				str += arr[i] + separator;
			}
		}
		return str;
	}

	public static string StringCombine(string info, int[] data)
	{
		if (data.Length <= 0) return info;
		// Each '#' takes the next number: "Lv # to #" with [3,5] gives "Lv 3 to 5". info needs at
		// least as many '#' as there are numbers.
		string[] splits = info.Split(new char[]{'#'});
		StringBuilder sb = new StringBuilder();
		sb.Append(splits[0]);
		for (int i = 0; i < data.Length; i ++)
		{
			sb.Append(data[i]).Append(splits[i + 1]);
		}
		return sb.ToString();
	}

	//写入text文件
	public static void WriteFile(string str, string fileName)
	{
		try{
			// Append mode creates a missing file and adds the line at the end; any exception only
			// logs an error.
			FileStream fs		= new FileStream(fileName, FileMode.Append);
			StreamWriter sw     = new StreamWriter(fs);
			sw.WriteLine(str);
			sw.Flush();
			sw.Close();
			fs.Close();
		}catch{
			Debug.LogError("write File error");
		}
	}

	//===========================================================================================
	// UI界面辅助协助类
	//===========================================================================================

	//打印debug信息
	public static void DebugLog(string str)
	{
	}

	//获取UIRoot基本尺寸
	public static float[] GetUIRootScreenScale()
	{
		float DefaultWidth	= 640f;
		float maxHeight		= 768f;

		// Clamps the height to 640 to 768 and derives the width from the aspect ratio: a 1920x1080
		// screen gives 768 high and about 1365.3 wide.
		float defaultHeight = Screen.height;
		defaultHeight = Math.Max(DefaultWidth, defaultHeight);
		defaultHeight = Math.Min(maxHeight, defaultHeight);

		float defaultWidth = defaultHeight * Screen.width / Screen.height;


		float[] screenRes = {defaultWidth, defaultHeight};
		return screenRes;
	}
}
