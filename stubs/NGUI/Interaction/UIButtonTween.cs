// Stands in for NGUI 2.x UIButtonTween: plays the tweens of a target when its object is clicked (or pressed ...).
using AnimationOrTween;
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	// The object whose tweens play; its own object when none is given.
	[System.NonSerialized] public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay = false;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public bool includeChildren = false;
	// Receives callWhenFinished when the tweens end.
	[System.NonSerialized] public GameObject eventReceiver;
	public string callWhenFinished;
	public UITweener.OnFinished onFinished;

	[System.NonSerialized] UITweener[] mTweens;
	[System.NonSerialized] GameObject mTarget;

	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick) Play(true);
	}

	void OnDoubleClick ()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Play(true);
	}

	void OnPress (bool isPressed)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed))
			Play(isPressed);
	}

	void OnHover (bool isOver)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnHover || (trigger == Trigger.OnHoverTrue && isOver) || (trigger == Trigger.OnHoverFalse && !isOver))
			Play(isOver);
	}

	void OnSelect (bool isSelected)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnSelect || (trigger == Trigger.OnSelectTrue && isSelected) || (trigger == Trigger.OnSelectFalse && !isSelected))
			Play(true);
	}

	void OnActivate (bool isActive)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnActivate || (trigger == Trigger.OnActivateTrue && isActive) || (trigger == Trigger.OnActivateFalse && !isActive))
			Play(isActive);
	}

	// Plays the target's tweens of this group; Forward plays them forward when forward is true, Reverse the other way.
	public void Play (bool forward)
	{
		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;
		mTarget = go;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			go.SetActive(true);
		}

		mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
		if (mTweens.Length == 0)
		{
			if (disableWhenFinished != DisableCondition.DoNotDisable) go.SetActive(false);
			return;
		}

		if (playDirection == Direction.Reverse) forward = !forward;
		for (int i = 0; i < mTweens.Length; ++i)
		{
			UITweener tw = mTweens[i];
			if (tw.tweenGroup != tweenGroup) continue;
			if (!tw.enabled) tw.enabled = true;

			if (playDirection == Direction.Toggle) tw.Toggle();
			else
			{
				if (resetOnPlay) tw.Reset();
				tw.Play(forward);
			}

			tw.onFinished = OnTweenFinished;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				tw.eventReceiver = eventReceiver;
				tw.callWhenFinished = callWhenFinished;
			}
		}
	}

	void OnTweenFinished (UITweener tween)
	{
		if (mTweens == null) return;
		for (int i = 0; i < mTweens.Length; ++i)
			if (mTweens[i].tweenGroup == tweenGroup && mTweens[i].enabled) return;

		// All tweens of the group are done.
		if (disableWhenFinished != DisableCondition.DoNotDisable)
		{
			bool ended = (tween.direction == Direction.Forward && disableWhenFinished == DisableCondition.DisableAfterForward)
				|| (tween.direction == Direction.Reverse && disableWhenFinished == DisableCondition.DisableAfterReverse);
			if (ended && mTarget != null) mTarget.SetActive(false);
		}
		if (onFinished != null) onFinished(tween);
		mTweens = null;
	}
}
