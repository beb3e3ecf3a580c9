/*
 * Drives a set of SKFXParticle variants as one effect. PlayRandom plays one variant picked at
 * random and stops the rest, while Play starts all of them with the stored trigger. UpdateFrame
 * steps every child, and the array counts as active while any child is. Stop, Restart and the
 * first idle frame after playing move the object back under the parent it had at first init.
 */
using UnityEngine;

// Variants of one effect (the child SKFXParticles): PlayRandom plays one of them, Play all of them.
public class SKFXParticleArray : SKFXBase {

  public SKFXParticle[] mParticleArr; // the children's when empty

  SKFXTriggerDelegate mTrigger = null;
  bool mIsInited = false;
  Transform mHome;

  void CheckInit() {
    if(!mIsInited) {
      mIsInited = true;
      mHome = selfTransform.parent;
    }
    // Unlike the home parent, the list is reread on every call while it is empty, so a later call
    // can still pick up child variants.
    if(mParticleArr==null || mParticleArr.Length==0) {
      mParticleArr = GetComponentsInChildren<SKFXParticle>(true);
    }
  }

  public void PlayRandom() {
    CheckInit();
    if(mParticleArr.Length==0) return;

    gameObject.SetActive(true);
    // With int bounds the upper limit is excluded, so 3 variants give an index of 0, 1 or 2.
    int index = Random.Range(0, mParticleArr.Length);
    for(int i=0; i<mParticleArr.Length; i++) {
      if(i==index) {
        // The chosen variant always plays as CAMP_PLAYER0, with the trigger last stored by Play or
        // RegisterTrigger.
        mParticleArr[i].Play(SKDefHero.CAMP_PLAYER0, mTrigger);
      } else {
        mParticleArr[i].Stop();
      }
    }
  }

  public override void Play(int camptype = SKDefHero.CAMP_PLAYER0, SKFXTriggerDelegate trigger_delegate = null) {
    CheckInit();
    if(trigger_delegate!=null) {
      mTrigger = trigger_delegate;
    }
    if(mParticleArr.Length==0) return;

    gameObject.SetActive(true);
    for(int i=0; i<mParticleArr.Length; i++) {
      mParticleArr[i].Play(camptype, mTrigger);
    }
  }

  public override void Stop() {
    CheckInit();
    for(int i=0; i<mParticleArr.Length; i++) {
      mParticleArr[i].Stop();
    }
    if(selfTransform.parent!=mHome) {
      selfTransform.parent = mHome;
    }
    gameObject.SetActive(false);
  }

  public override void UpdateFrame() {
    CheckInit();
    for(int i=0; i<mParticleArr.Length; i++) {
      mParticleArr[i].UpdateFrame();
    }
    // This reattaches an effect that was parented to a hero and then ended by itself, without any
    // call to Stop.
    if(!IsActive() && selfTransform.parent!=mHome) {
      selfTransform.parent = mHome;
    }
  }

  public override bool IsActive() {
    CheckInit();
    for(int i=0; i<mParticleArr.Length; i++) {
      if(mParticleArr[i].IsActive()) return true;
    }
    return false;
  }

  public override void Release() {
    mTrigger = null;
    Destroy(gameObject);
  }

  public override void Restart() {
    CheckInit();
    // This clears only the array's own trigger; each child's Restart clears its own.
    mTrigger = null;
    for(int i=0; i<mParticleArr.Length; i++) {
      mParticleArr[i].Restart();
    }
    if(selfTransform.parent!=mHome) {
      selfTransform.parent = mHome;
    }
    gameObject.SetActive(false);
  }

  public override void RegisterTrigger(SKFXTriggerDelegate trigger_delegate) {
    CheckInit();
    mTrigger = trigger_delegate;
    for(int i=0; i<mParticleArr.Length; i++) {
      mParticleArr[i].RegisterTrigger(trigger_delegate);
    }
  }
}
