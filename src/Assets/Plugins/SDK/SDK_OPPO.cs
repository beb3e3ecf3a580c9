/*
 * Static SDK entry points for login, charging, quitting, installing, switching account and
 * submitting character data, plus a shared isSwitchAccount flag that starts false; each method
 * body here is empty.
 */
using UnityEngine;
using LitJson;
public class SDK_OPPO {
    public static bool isSwitchAccount = false;

    public static void Login(GameObject ChargeMask) { }
    public static void Charge(int purchaseType, int tradeID, string charge_name, GameObject ChargeMask) { }
    public static void Quit() { }
    public static void Install() { }
    public static void SwitchAccount()
    { }
    public static void SubmitExtendData(long char_uid, string char_name, int char_level, int zone_id, string zone_name) { }
}
