using UnityEngine;
using System.Collections.Generic;

// A particle effect played for mLifeTime (or until Stop when looping), sending its events to the trigger delegate.
public class SKFXParticle : SKFXBase {

  public float mLifeTime = 1f;
  public float mHitTime = 0.5f;
  public bool mIsLoop = false;
  public SKFXEvent[] mEvents; // the children's when empty

  protected ParticleSystem[] mParticles;
  protected Animation[] mAnims;
  protected SKFXTriggerDelegate mTrigger = null;
  protected bool mIsActive = false;
  protected float mCurTime = 0f;
  protected float mEndTime = -1f;
  protected float mActionEndTime = -1f;
  protected int mPlayCount = 0;

  class Pending {
    public float time;
    public SKFXEvent ev;
    public string tag;
  }
  List<Pending> mPending = new List<Pending>();
  bool mIsInited = false;
  Transform mHome;

  protected void CheckInit() {
    if(mIsInited) return;
    mIsInited = true;
    Init();
  }

  void Init() {
    mHome = selfTransform.parent;
    mParticles = GetComponentsInChildren<ParticleSystem>(true);
    mAnims = GetComponentsInChildren<Animation>(true);
    if(mEvents==null || mEvents.Length==0) {
      mEvents = GetComponentsInChildren<SKFXEvent>(true);
    }
    // buffs stay until removed
    if(System.Array.IndexOf(SKFXManager.mFXBuffName, GetFXName())>=0) {
      mIsLoop = true;
    }
  }

  public override void Play(int camptype = SKDefHero.CAMP_PLAYER0, SKFXTriggerDelegate trigger_delegate = null) {
    CheckInit();
    if(trigger_delegate!=null) {
      mTrigger = trigger_delegate;
    }
    Begin(mIsLoop ? -1f : mLifeTime);

    if(mEvents.Length>0) {
      for(int i=0; i<mEvents.Length; i++) {
        AddEvent(mEvents[i].mTime<0f ? mLifeTime : mEvents[i].mTime, mEvents[i], null);
      }
    } else if(!mIsLoop) {
      string[] tags = GetDefaultTags();
      for(int i=0; i<tags.Length; i++) {
        AddEvent(i==0 ? mHitTime : mLifeTime, tags[i]);
      }
    }
  }

  public override void Stop() {
    CheckInit();
    mIsActive = false;
    mPending.Clear();
    mActionEndTime = -1f;
    for(int i=0; i<mParticles.Length; i++) {
      mParticles[i].Stop();
    }
    for(int i=0; i<mAnims.Length; i++) {
      mAnims[i].Stop();
    }
    // a stopped effect leaves the hero it followed: a released hero takes its children with it
    if(selfTransform.parent!=mHome) {
      selfTransform.parent = mHome;
    }
    gameObject.SetActive(false);
  }

  public override void UpdateFrame() {
    if(!mIsActive) return;

    mCurTime += Time.deltaTime;
    int play = mPlayCount;
    while(mPending.Count>0 && mPending[0].time<=mCurTime) {
      Pending p = mPending[0];
      mPending.RemoveAt(0);
      if(mTrigger!=null) {
        mTrigger(p.ev!=null ? p.ev : GetEvent(p.tag));
      }
      // the trigger may have stopped or replayed this effect
      if(play!=mPlayCount || !mIsActive) return;
    }

    if(mActionEndTime>=0f && mCurTime>=mActionEndTime) {
      mActionEndTime = -1f;
      PlayAnim(null);
    }
    if(mEndTime>=0f && mCurTime>=mEndTime) {
      Stop();
    }
  }

  public override bool IsActive() {
    return mIsActive;
  }

  public override void Release() {
    mIsActive = false;
    mTrigger = null;
    mPending.Clear();
    Destroy(gameObject);
  }

  public override void Restart() {
    Stop();
    mTrigger = null;
    mCurTime = 0f;
  }

  public override void RegisterTrigger(SKFXTriggerDelegate trigger_delegate) {
    mTrigger = trigger_delegate;
  }

  // the time to fly at speed from the start position to the opponent at distance (in the heroes' space)
  protected float FlyTime(Vector3 start, float distance, float speed) {
    float scale = selfTransform.parent!=null ? Mathf.Abs(selfTransform.parent.localScale.x) : 1f;
    float target = scale>0f ? distance / scale : distance;
    return Mathf.Max(0f, target - start.x) / speed;
  }

  // starts playing from time 0; endTime<0 plays until Stop
  protected void Begin(float endTime) {
    CheckInit();
    mPlayCount++;
    mPending.Clear();
    mCurTime = 0f;
    mEndTime = endTime;
    mActionEndTime = -1f;
    mIsActive = true;
    gameObject.SetActive(true);
    for(int i=0; i<mParticles.Length; i++) {
      mParticles[i].Play();
    }
    PlayAnim(null);
  }

  protected void AddEvent(float time, string tag) {
    AddEvent(time, null, tag);
  }

  void AddEvent(float time, SKFXEvent ev, string tag) {
    Pending p = new Pending();
    p.time = time;
    p.ev = ev;
    p.tag = tag;
    int i = 0;
    while(i<mPending.Count && mPending[i].time<=time) i++;
    mPending.Insert(i, p);
  }

  // plays the clip (null: the default one), back to the default after time (<0: stays)
  protected void PlayAction(string clip, float time) {
    PlayAnim(clip);
    for(int i=0; i<mParticles.Length; i++) {
      mParticles[i].Play();
    }
    mActionEndTime = time<0f ? -1f : mCurTime + time;
  }

  protected void PlayAnim(string clip) {
    for(int i=0; i<mAnims.Length; i++) {
      if(clip==null) {
        mAnims[i].Play();
      } else {
        mAnims[i].Play(clip);
      }
    }
  }

  protected SKFXEvent GetEvent(string tag) {
    Transform tf = selfTransform.FindChild(tag);
    SKFXEvent ev = tf!=null ? tf.GetComponent<SKFXEvent>() : null;
    if(ev==null) {
      GameObject go = new GameObject(tag);
      go.transform.parent = selfTransform;
      ev = go.AddComponent<SKFXEvent>();
    }
    return ev;
  }

  protected string GetFXName() {
    return name.Replace("(Clone)", "");
  }

  // what the battle waits for from an effect whose prefab holds no SKFXEvent: the first at mHitTime, the rest at the end
  protected string[] GetDefaultTags() {
    switch(GetFXName()) {
    case "FX_Shock":
    case "FX_Burn":
    case "FX_CanYingShu":
      return new string[] {"reappear"};
    case "FX_AY_Wood":
      return new string[] {"attack", "ay_wood", "ay_end"};
    case "FX_AY_Metal":
    case "FX_AY_Water":
    case "FX_AY_Fire":
    case "FX_AY_Earth":
      return new string[] {"attack", "ay_end"};
    }
    return new string[] {"attack", "stop"};
  }
}
