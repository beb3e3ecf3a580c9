/*
 * Static charge entry point with an empty body, plus an account-switch flag.
 */
using UnityEngine;

public class MMSDK
{
	public static bool isSwitchAccount = false;
	public static void Charge(int purchaseType, int tradeID, GameObject ChargeMask)
	{
	}
}
