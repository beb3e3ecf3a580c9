using UnityEngine;

/// <summary>
/// 充值档位查询 (charge_type 即 XSPurchaseConfig 表的下标)
/// </summary>
public class XSPurchaseManager
{
	// 测试钩子: 只有测试会置为 true; 游戏里没有真实付费时一律不能购买
	public static bool sTestCanPurchase = false;
	
	public static bool sCheckCanPurchase ()
	{
		return sTestCanPurchase;
	}
	
	public static string sGetChargeName (int chargeType)
	{
		return XSPurchaseConfig.sPurchaseNameDefault [chargeType];
	}
	
	public static float sGetPurchasePrice (int chargeType)
	{
		return XSPurchaseConfig.sPurchasePriceDefault [chargeType];
	}
	
	public static int sGetPurchaseChangeGold (int chargeType)
	{
		return XSPurchaseConfig.sPurchaseChangeGoldDefault [chargeType];
	}
	
	public static int sGetChargeExtraGold (int chargeType)
	{
		return XSPurchaseConfig.sChargeExtraGoldDefault [chargeType];
	}
	
	public static bool sGetIsDoubleFirst (int chargeType)
	{
		return XSPurchaseConfig.sIsDoubleFirstDefault [chargeType];
	}
	
	public static int sGetClientChargeEnableFlag (int chargeType)
	{
		return XSPurchaseConfig.sClientChargeEnableFlagDefault [chargeType];
	}
}
