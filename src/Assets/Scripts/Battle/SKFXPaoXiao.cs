using UnityEngine;

// Roar: a wave in the hero's direction (1 right, -1 left) whatever the parent's mirroring; the caller deals the hit.
public class SKFXPaoXiao : SKFXParticle {

  public override void Play(int direction = SKDefHero.CAMP_PLAYER0, SKFXTriggerDelegate trigger_delegate = null) {
    if(trigger_delegate!=null) {
      mTrigger = trigger_delegate;
    }
    Vector3 scale = selfTransform.localScale;
    float mirror = selfTransform.parent!=null && selfTransform.parent.lossyScale.x<0f ? -1f : 1f;
    scale.x = Mathf.Abs(scale.x) * (direction<0 ? -1f : 1f) * mirror;
    selfTransform.localScale = scale;
    Begin(mLifeTime);
  }
}
