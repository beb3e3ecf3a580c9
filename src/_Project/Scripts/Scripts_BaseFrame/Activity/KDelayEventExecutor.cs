/*
 * Runs callbacks after a delay, on coroutines of one object created on first use. That object is
 * not kept across loads, so a scene change destroys it together with its pending coroutines.
 * OnDestroy clears sInst so the next call makes a new object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 延迟执行回调; 跟着当前场景, 换场景后未执行的回调作废
/// </summary>
public class KDelayEventExecutor : MonoBehaviour
{
    static KDelayEventExecutor sInst = null;

    static KDelayEventExecutor GetInst()
    {
        if (sInst == null)
        {
            GameObject go = new GameObject("KDelayEventExecutor");
            sInst = go.AddComponent<KDelayEventExecutor>();
        }
        return sInst;
    }

    public static void sDelayExecute(CommCallback callback, float delay)
    {
        if (callback == null)
        {
            return;
        }
        GetInst().StartCoroutine(E_DelayExecute(callback, delay));
    }

    static IEnumerator E_DelayExecute(CommCallback callback, float delay)
    {
        // A delay of 0 or less still waits one frame, so the callback never runs inside
        // sDelayExecute.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return null;
        }
        callback();
    }

    void OnDestroy()
    {
        if (sInst == this)
        {
            sInst = null;
        }
    }
}
