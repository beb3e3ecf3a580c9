using UnityEngine;

/// <summary>
/// 充值档位表 (下标 = charge_type, 6 为月卡) 与平台
/// </summary>
public class XSPurchaseConfig
{
	public enum Platform
	{
		AnySDK = 0,		// 走 KCoreManager.thridSDK 付费
		MM,				// 中国移动MM, 也走 thridSDK, 两次充值间隔15秒
		TestServer,		// 测试服: 不经支付SDK, 直接带固定收据 CHARGE
	}
	
	public static string[] sPurchaseNameDefault = new string[] {"100元宝",
		"300元宝",
		"500元宝",
		"1000元宝",
		"2000元宝",
		"5000元宝",
		"月卡"
	};
	
	// 人民币(元)
	public static float[] sPurchasePriceDefault = new float[] {10, 30, 50, 100, 200, 500, 30};
	
	// 购得元宝 (1元 = 10元宝)
	public static int[] sPurchaseChangeGoldDefault = new int[] {100, 300, 500, 1000, 2000, 5000, 300};
	
	// 另赠送元宝
	public static int[] sChargeExtraGoldDefault = new int[] {10, 30, 60, 150, 350, 1000, 0};
	
	// 首充按 RECHARGE_FIRST_RATIO 翻倍
	public static bool[] sIsDoubleFirstDefault = new bool[] {true, true, true, true, true, true, false};
	
	// 0: 客户端不显示该档
	public static int[] sClientChargeEnableFlagDefault = new int[] {1, 1, 1, 1, 1, 1, 1};
}
