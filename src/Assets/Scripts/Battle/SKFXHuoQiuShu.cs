using UnityEngine;

// Fireball: flies from the hand to the opponent and bursts on him ("attack"), or flies on past him when he evades.
public class SKFXHuoQiuShu : SKFXParticle {

  public enum Action {
    Hit,
    Miss,
  }

  public float mSpeed = 800f;
  public float mBurstTime = 0.5f;
  public float mMissTime = 0.5f;

  Action mAction = Action.Hit;
  Vector3 mStartPos;
  float mFlyTime = 0f;
  bool mIsBurst = false;

  // distance: from this hero to the opponent, in the heroes' space
  public void Play(Action action, float distance) {
    mAction = action;
    mIsBurst = false;
    mStartPos = selfTransform.localPosition;
    mFlyTime = FlyTime(mStartPos, distance, mSpeed);

    Begin(mFlyTime + (action==Action.Hit ? mBurstTime : mMissTime));
    AddEvent(mFlyTime, "attack");
  }

  public override void UpdateFrame() {
    base.UpdateFrame();
    if(!mIsActive) return;

    if(mAction==Action.Hit && mCurTime>=mFlyTime) {
      selfTransform.localPosition = mStartPos + new Vector3(mSpeed * mFlyTime, 0f, 0f);
      if(!mIsBurst) {
        mIsBurst = true;
        PlayAction("burst", -1f);
      }
    } else {
      selfTransform.localPosition = mStartPos + new Vector3(mSpeed * mCurTime, 0f, 0f);
    }
  }
}
