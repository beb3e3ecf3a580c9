/*
 * Looks up a charge tier's name, price, gold, bonus gold, first-charge doubling and client display
 * flag by indexing the matching XSPurchaseConfig array with chargeType. It also asks the platform
 * SDK whether buying is allowed.
 */
using UnityEngine;

/// <summary>
/// 充值档位查询 (charge_type 即 XSPurchaseConfig 表的下标)
/// </summary>
public class XSPurchaseManager
{
	// 平台是否接受购买 (付费结果由平台的支付回应决定)
	public static bool sCheckCanPurchase ()
	{
		return KCoreManager.GetInst ().thridSDK.CanPurchase ();
	}
	
	/// <summary>
	/// chargeType must be 0 to 6 (6 is the monthly card); any other value throws
	/// IndexOutOfRangeException in each of these lookups.
	/// </summary>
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
