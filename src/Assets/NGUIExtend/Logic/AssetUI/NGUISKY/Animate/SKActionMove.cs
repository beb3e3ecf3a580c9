/*
 * Moves this object from a start position by a local offset with iTween, optionally kept at zero
 * scale during a delay first, and on arrival deactivates it and by default destroys it.
 * StartAction records the current scale, reparents and positions the object, and starts the
 * tweens; iTween then calls DelayComplete and StopAction back by name when they finish.
 * _isDestory, set through SetDestory, decides whether StopAction ends in Relase.
 */
using UnityEngine;

public class SKActionMove : SKAction{

    /// <summary>
    /// True by default, so a finished move destroys the object unless SetDestory(false) keeps it
    /// for reuse.
    /// </summary>
    private bool _isDestory = true;

    private Vector3 _localScale;

    public void StartAction(Transform parent, Vector3 startPos, float delay, float speed, Vector3 dest)
    {
        StartAction(parent, startPos, delay, speed, dest, iTween.EaseType.linear);
    }

    public void StartAction(Transform parent, Vector3 startPos, float delay, float speed, Vector3 dest, iTween.EaseType easeType)
    {
        gameObject.SetActive(true);

        // Captured before the delay zeroes the scale, so DelayComplete can restore the size the
        // object had.
        _localScale = gameObject.transform.localScale;

        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = startPos;
        // Cancels tweens left from an earlier run on the same object so their callbacks don't fire
        // into this one.
        iTween.Stop(gameObject);
        // dest is an offset from startPos, not a target: startPos (0,10,0) with dest (0,50,0) ends
        // at (0,60,0).
        Vector3 tmpDest = gameObject.transform.localPosition + dest;
        if (delay > 0)
        {
            gameObject.transform.localScale = Vector3.zero;
            // Acts as a timer here: after delay seconds DelayComplete restores the scale, the same
            // moment the move's own delay ends.
            iTween.ScaleTo(gameObject, iTween.Hash("time", delay, "oncomplete", "DelayComplete"));
        }
        else
        {
            gameObject.transform.localScale = _localScale;
        }
        // Speed rather than time sets the duration, so a longer offset takes longer; on arrival
        // iTween calls StopAction.
        iTween.MoveTo(gameObject, iTween.Hash("delay", delay, "speed", speed, "islocal", true, "position", tmpDest,
            "easetype", easeType, "oncomplete", "StopAction"));
    }

    public void StopAction()
    {
        iTween.Stop(gameObject);
        gameObject.SetActive(false);
        if (_isDestory)
        {
            Relase();
        }
    }

    public void DelayComplete()
    {
        gameObject.transform.localScale = _localScale;
    }

    public void SetDestory(bool destroy)
    {
        _isDestory = destroy;
    }

    public void Relase()
    {
        Destroy(gameObject);
    }
}
