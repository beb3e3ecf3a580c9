// Stands in for the GHall payment SDK: a charge is never paid; a frame later the charge panel hears that it failed.
using UnityEngine;

public class GHallTotalPay
{
    public const string FAILED_MESSAGE = "支付未完成";

    // Test hook: a receipt set here makes the next charge succeed with it, once.
    public static string sTestReceipt;

    public static void Charge(int chargeType, int tradeID, string desc, GameObject colliderObj)
    {
        string receipt = sTestReceipt;
        sTestReceipt = null;
        if (colliderObj == null) return;
        GHallPayAnswer answer = colliderObj.AddComponent<GHallPayAnswer>();
        answer.mReceipt = receipt;
    }
}

// Answers on the colliding object's next frame, to the panel above it (KChargePanel's DoPlatformCharge... handlers).
public class GHallPayAnswer : MonoBehaviour
{
    internal string mReceipt;

    void Update()
    {
        Destroy(this);
        if (mReceipt != null)
            SendMessageUpwards("DoPlatformCharge", mReceipt, SendMessageOptions.DontRequireReceiver);
        else
            SendMessageUpwards("DoPlatformChargeFailedProc", GHallTotalPay.FAILED_MESSAGE, SendMessageOptions.DontRequireReceiver);
    }
}
