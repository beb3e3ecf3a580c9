/*
 * Builds the sequence of attack clip indices for one attack. StartAttack fills the queue, GetNext
 * hands out one index per call, and IsFinished becomes true once the queue is drained and
 * UpdateHoldTime has added up HOLD_TIME seconds, so the last clip lingers briefly. Subclasses
 * change the clip count and the hit counts through the two virtual methods.
 */
using UnityEngine;

// Combo of attack animations played by SKHeroObj for one attack action.
public class AttackQueue
{
	public enum Type
	{
		Normal = 0,
		Crit,
		QTE,
	}

	public const int ATTACK_ANIM_COUNT = 3;
	public const float HOLD_TIME = 0.2f;

	public int weapon_type;
	public int rare;

	protected int[] mQueue;
	protected int mIndex;
	protected bool mActive;
	protected float mHoldTime;

	public AttackQueue(int weapon_type, int rare)
	{
		this.weapon_type = weapon_type;
		this.rare = rare;
		mActive = false;
	}

	// number of attack clips of the weapon (attack_<weapon>_<n>)
	public virtual int Count()
	{
		return ATTACK_ANIM_COUNT;
	}

	public virtual int GetHitCount(Type type)
	{
		switch (type)
		{
		case Type.Crit:
			return 2;
		case Type.QTE:
			// QTE plays every clip once, plus one more when rare is above 1: with 3 clips and rare
			// 2 that is 4 hits.
			return Count() + (rare > 1 ? 1 : 0);
		}
		return 1;
	}

	public void StartAttack(Type type)
	{
		int num = GetHitCount(type);
		mQueue = new int[num];
		int start = SKBattleDataManager.RandRange(0, Count() - 1);
		for (int i = 0; i < num; i++)
		{
			// Indices wrap around the clip count: with start 2, 4 hits and 3 clips the queue is 2,
			// 0, 1, 2.
			mQueue[i] = (start + i) % Count();
		}
		mIndex = 0;
		mHoldTime = 0f;
		mActive = true;
	}

	public int GetNext()
	{
		if (!mActive || mQueue == null || mIndex >= mQueue.Length)
		{
			return -1;
		}
		return mQueue[mIndex++];
	}

	public bool HashNext()
	{
		return mActive && mQueue != null && mIndex < mQueue.Length;
	}

	public bool IsActive()
	{
		return mActive;
	}

	public void UpdateHoldTime()
	{
		mHoldTime += Time.deltaTime;
	}

	public bool IsFinished()
	{
		return !HashNext() && mHoldTime >= HOLD_TIME;
	}

	public void Stop()
	{
		mActive = false;
		mQueue = null;
		mIndex = 0;
		mHoldTime = 0f;
	}
}
