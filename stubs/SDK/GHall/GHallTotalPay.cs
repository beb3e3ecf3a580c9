// Stands in for the GHall payment SDK: a charge is never paid; a frame later the game hears that it failed. The SDK
// answers by messages to the game object named LISTENER (the main scene's platform SDK object), as its Android side does.
// The game's server checks a receipt with it (CheckReceipt): only one that it handed out, in the same process, is paid.
using System.Collections.Generic;
using UnityEngine;

public class GHallTotalPay
{
    public const string FAILED_MESSAGE = "支付未完成";
    public const string LISTENER = "PlatformSDK";

    // Test hook: a receipt set here makes the next charge succeed with it, once.
    public static string sTestReceipt;
    static readonly HashSet<string> sPaid = new HashSet<string>();

    // A receipt that was handed out and not yet checked; it is paid once.
    public static bool CheckReceipt(string receipt)
    {
        lock (sPaid) return sPaid.Remove(receipt);
    }

    public static void Charge(int chargeType, int tradeID, string desc, GameObject colliderObj)
    {
        string receipt = sTestReceipt;
        sTestReceipt = null;
        if (receipt != null) lock (sPaid) sPaid.Add(receipt);
        GameObject listener = GameObject.Find(LISTENER);
        if (listener == null) return;
        listener.AddComponent<GHallPayAnswer>().mReceipt = receipt;
    }
}

// Answers on the listener's next frame (its DoPlatformCharge... handlers).
public class GHallPayAnswer : MonoBehaviour
{
    internal string mReceipt;

    void Update()
    {
        Destroy(this);
        if (mReceipt != null)
            gameObject.SendMessage("DoPlatformCharge", mReceipt, SendMessageOptions.DontRequireReceiver);
        else
            gameObject.SendMessage("DoPlatformChargeFailedProc", GHallTotalPay.FAILED_MESSAGE, SendMessageOptions.DontRequireReceiver);
    }
}
