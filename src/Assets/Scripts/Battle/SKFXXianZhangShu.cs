using UnityEngine;

// Immortal barrier: a buff hiding the hero until removed; PlayAttack strikes back, then sends "xzs_back" to end it.
public class SKFXXianZhangShu : SKFXParticle {

  public float mAttackTime = 0.5f;

  public void PlayAttack() {
    PlayAction("attack", mAttackTime);
    AddEvent(mCurTime + mAttackTime, "xzs_back");
  }
}
