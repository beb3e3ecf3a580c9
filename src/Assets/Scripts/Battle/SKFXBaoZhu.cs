using UnityEngine;

// Firecracker: type 0 is thrown at the opponent and bursts ("attack"); type 1 is thrown back to him ("bz_return").
public class SKFXBaoZhu : SKFXParticle {

  public override void Play(int type = SKDefHero.CAMP_PLAYER0, SKFXTriggerDelegate trigger_delegate = null) {
    if(trigger_delegate!=null) {
      mTrigger = trigger_delegate;
    }
    Begin(mLifeTime);
    if(type==1) {
      PlayAnim("back");
      AddEvent(mLifeTime, "bz_return");
    } else {
      AddEvent(mHitTime, "attack");
    }
  }
}
