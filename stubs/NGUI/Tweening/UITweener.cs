// Stands in for NGUI 2.x UITweener (with the game's ResetReally): moves a factor 0..1 over the frames and calls back at the end.
using AnimationOrTween;
using UnityEngine;

// Not abstract: a scene may hold a UITweener field that is filled with a plain one.
public class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished (UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	// Receives callWhenFinished (with this tween) when a Once tween ends.
	[System.NonSerialized] public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	[System.NonSerialized] float mFactor = 0f;
	[System.NonSerialized] bool mForward = true;
	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] float mDelayLeft = 0f;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); Sample(mFactor, false); }
	}

	public Direction direction
	{
		get { return mForward ? Direction.Forward : Direction.Reverse; }
	}

	void Update ()
	{
		float delta = Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		float step = (duration > 0f) ? delta / duration : 1f;
		mFactor += mForward ? step : -step;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= (float)System.Math.Floor(mFactor);
			else if (mFactor < 0f) mFactor += (float)System.Math.Ceiling(-mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - 1f); mForward = false; }
			else if (mFactor < 0f) { mFactor = -mFactor; mForward = true; }
			mFactor = Mathf.Clamp01(mFactor);
		}

		if (style == Style.Once && (mForward ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = mForward ? 1f : 0f;
			Sample(mFactor, true);
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	public void Sample (float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		const float pi = (float)System.Math.PI;
		switch (method)
		{
			case Method.EaseIn: f = 1f - (float)System.Math.Sin(0.5f * pi * (1f - f)); break;
			case Method.EaseOut: f = (float)System.Math.Sin(0.5f * pi * f); break;
			case Method.EaseInOut: f = f - (float)System.Math.Sin(2f * pi * f) / (2f * pi); break;
		}
		OnUpdate(f, isFinished);
	}

	// Applies the eased factor to what the tween drives.
	protected virtual void OnUpdate (float factor, bool isFinished) { }

	// Plays toward the end (forward) or back toward the start.
	public void Play (bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	public void Toggle ()
	{
		Play(!(mFactor > 0f));
	}

	// Back to the start of the current direction (the end when playing in reverse).
	public void Reset ()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	// Back to the very start, and plays forward from there.
	public void ResetReally ()
	{
		mForward = true;
		mStarted = false;
		mFactor = 0f;
		Sample(mFactor, false);
		enabled = true;
	}
}
