/*
 * Static login, charge, quit, install and account-switch entry points, all with empty bodies, plus
 * a flag for account switching.
 */
using UnityEngine;

public class QiHooSDK
{
	public static bool isSwitchAccount = false;

	public static void Login(GameObject ChargeMask)
	{
	}

	public static void Charge(int purchaseType, int tradeID,string charge_name, GameObject ChargeMask)
	{
	}

	public static void Quit()
	{
	}

	public static void Install()
	{
	}

	public static void SwitchAccount()
	{
	}
}
