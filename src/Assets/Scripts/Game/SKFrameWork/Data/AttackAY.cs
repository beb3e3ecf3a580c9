/*
 * Maps the treasure stone id of a finishing strike to one of five skill FX ids and plays that FX
 * on the opponent. Init arms the strike when the id is not -1, PlayFX marks it playing and places
 * the FX on the opponent's transform, and Stop disarms it. When the FX manager returns no FX,
 * PlayFX fires the hero's triggers itself and stops at once.
 */
using UnityEngine;

// AoYi (treasure) strike that ends a QTE attack combo: plays the AY skill FX on the opponent.
public class AttackAY
{
	public int trea_id = -1;

	bool mActive;
	bool mPlaying;

	public void Init(int trea_id)
	{
		this.trea_id = trea_id;
		mActive = trea_id != -1;
		mPlaying = false;
	}

	public void Reset()
	{
		trea_id = -1;
		mActive = false;
		mPlaying = false;
	}

	public bool IsActive()
	{
		return mActive;
	}

	public bool IsPlaying()
	{
		return mPlaying;
	}

	public bool IsAYAttackID()
	{
		// True only when the strike is armed and the stone is one of the five recognised ones.
		return mActive && GetFXID() != -1;
	}

	public bool IsAYWaterID()
	{
		return mActive && trea_id == Treasure.STONE_WATER;
	}

	public int GetFXID()
	{
		switch (trea_id)
		{
		case Treasure.STONE_METAL:
			return SKDefSkill.AY_METAL;
		case Treasure.STONE_WOOD:
			return SKDefSkill.AY_WOOD;
		case Treasure.STONE_WATER:
			return SKDefSkill.AY_WATER;
		case Treasure.STONE_FIRE:
			return SKDefSkill.AY_FIRE;
		case Treasure.STONE_EARTH:
			return SKDefSkill.AY_EARTH;
		}
		// Any other id, including -1, maps to -1.
		return -1;
	}

	// the FX sends "attack" (damage) and "ay_end" (Stop) back through heroObj.FXTrigger
	public void PlayFX(SKHeroObj heroObj)
	{
		mPlaying = true;
		SKFXBase fx = SKFXManager.sGetInst().GetFXSkill(GetFXID());
		// Without an FX nothing will report back, so damage and the wood-only trigger are fired
		// here.
		if (fx == null)
		{
			heroObj.CheckTrigger("attack");
			if (trea_id == Treasure.STONE_WOOD)
			{
				heroObj.CheckTrigger("ay_wood");
			}
			Stop();
			return;
		}
		fx.SetTransform(heroObj.GetOpHeroObj().transform, new Vector3(0, 0, heroObj.mFXPosZ));
		fx.RegisterTrigger(heroObj.FXTrigger);
		fx.Play();
	}

	public void Stop()
	{
		mActive = false;
		mPlaying = false;
	}
}
