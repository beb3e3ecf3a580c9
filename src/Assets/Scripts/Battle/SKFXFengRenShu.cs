using UnityEngine;

// Wind blade: flies through the opponent ("attack" as it reaches him, hit or evaded) and on until it fades.
public class SKFXFengRenShu : SKFXParticle {

  public enum Action {
    Hit,
    Miss,
  }

  public float mSpeed = 1200f;
  public float mPassTime = 0.4f;

  Action mAction = Action.Hit;
  Vector3 mStartPos;
  float mFlyTime = 0f;
  bool mIsCut = false;

  // distance: from this hero to the opponent, in the heroes' space
  public void Play(Action action, float distance) {
    mAction = action;
    mIsCut = false;
    mStartPos = selfTransform.localPosition;
    mFlyTime = FlyTime(mStartPos, distance, mSpeed);

    Begin(mFlyTime + mPassTime);
    AddEvent(mFlyTime, "attack");
  }

  public override void UpdateFrame() {
    base.UpdateFrame();
    if(!mIsActive) return;

    selfTransform.localPosition = mStartPos + new Vector3(mSpeed * mCurTime, 0f, 0f);
    if(mAction==Action.Hit && !mIsCut && mCurTime>=mFlyTime) {
      mIsCut = true;
      PlayAction("hit", -1f);
    }
  }
}
