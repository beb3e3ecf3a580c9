/*
 * Defines the contract every pooled battle effect implements: play with a camp and an optional
 * trigger callback, per-frame update, stop, restart for reuse, and release. SKFXManager pools
 * these and ticks only the ones whose IsActive returns true.
 */
using UnityEngine;

abstract public class SKFXBase : MonoBehaviour {

  abstract public void Play(int camptype = SKDefHero.CAMP_PLAYER0, SKFXTriggerDelegate trigger_delegate = null);
  abstract public void Stop();
  abstract public void UpdateFrame();
  abstract public bool IsActive();
  abstract public void Release();
  abstract public void Restart();
  abstract public void RegisterTrigger(SKFXTriggerDelegate trigger_delegate);

  public Transform selfTransform { get { return transform; } }

  // attach: child of parent (else placed there under parent's parent); followScale: else world scale 1, unmirrored
  public void SetTransform(Transform parent, Vector3 pos, bool attach = true, bool followScale = true) {
    selfTransform.parent = attach ? parent : parent.parent;
    // When detached, pos is an offset from the parent's local position in the grandparent's space,
    // and parent must be non-null in either case.
    selfTransform.localPosition = attach ? pos : parent.localPosition + pos;
    Vector3 s = selfTransform.parent != null ? selfTransform.parent.lossyScale : Vector3.one;
    selfTransform.localScale = followScale ? Vector3.one : new Vector3(1f / s.x, 1f / s.y, 1f);
  }
  

}
