/*
 * Fixed-point helpers: times are ints in units of 1/10000 and other numbers in units of 1/100, and
 * these methods convert between plain and scaled values.
 */
using UnityEngine;

public class SKGameDefine  {

	//时间显示，范围为0.0001秒
	public const	int	TIME_SCALE_NUM		= 10000;	
	//数字数据显示，范围为0.01
	public const	int	DATA_SCALE_NUM		= 100;


	public static int sConvertToTime(int num)
	{
		return num*TIME_SCALE_NUM;
	}

	public static int sScaleDataToTime(int num)
	{
		// Multiplies before dividing to keep precision: 250 (2.50) becomes 25000.
		return num*TIME_SCALE_NUM/DATA_SCALE_NUM;
	}

	public static int sScaleNum_S(int num)
	{
		return num * DATA_SCALE_NUM;
	}

	public static int sRevertNum(int num_s)
	{
		return num_s / DATA_SCALE_NUM;
	}

	public static float sRevertNumToFloat(int num_s)
	{
		return (float) num_s / DATA_SCALE_NUM;
	}

	public static string GetWordName(KGameDefine.EquipWordEN word)
	{
		return KGameDefine.EquipWordCN[(int)word];
	}


}
