/*
 * Static login and charge entry points with empty bodies, plus an account-switch flag.
 */
using UnityEngine;

public class MiSDK
{
	public static bool isSwitchAccount = false;

	public static void Login(GameObject ChargeMask)
	{

	}

	public static void Charge(int purchaseType, int tradeID, string party_name, GameObject ChargeMask)
	{

	}
}
