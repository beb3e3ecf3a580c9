/*
 * Animates a fill bar from a start value to a destination, where the integer part of the tweened
 * value counts levels and the fractional part is the fill. Play resets the label and fill, then
 * iTween calls UpdateValue each frame. UpdateValue detects wrap-around to raise the level, fire
 * the callback and restart the particle effects.
 */
using System;
using UnityEngine;

public class SKActionBar : MonoBehaviour {

	public delegate void LevelUpEvent();

	public const float DURA_TIME = 0.7f;
	public UISprite bar;
	public UILabel labelLevel;
	public GameObject fx;
	public GameObject fx2;

	private int oldLevel;
	private LevelUpEvent _LevelUpCallBack;
	private float lastFill;

	public void Play(int oldLevel, float start, float dest)
	{
		Play(oldLevel, start, dest, 0, null);
	}

	public void Play(int oldLevel, float start, float dest, float delay, LevelUpEvent levelUpCallBack)
	{
		this.oldLevel = oldLevel;
		this.labelLevel.text = oldLevel.ToString();
		_LevelUpCallBack = levelUpCallBack;
		lastFill = start;
		this.bar.fillAmount = start;
		iTween.ValueTo(this.gameObject,iTween.Hash("from", start,
		                                           "to", dest,
		                                           "delay", delay,
		                                           "time",DURA_TIME,
		                                           "easetype",iTween.EaseType.easeInOutQuad,
		                                           "onupdate","UpdateValue"));
	}

	public void UpdateValue(float val)
	{
		// Keeps only the fractional part, so 1.3 gives 0.3. Crossing an integer, say 0.95 to 1.05,
		// drops fill from 0.95 to 0.05, below lastFill, which counts as one level up.
		float fill = val - (float)Math.Floor(val);
		if (fill < lastFill)
		{
			oldLevel++;
			this.labelLevel.text = oldLevel.ToString();

			if(_LevelUpCallBack != null)
				_LevelUpCallBack();
			
			if(fx != null)
			{
				ParticleSystem pSystem = fx.GetComponent<ParticleSystem>();
				if (pSystem != null)
				{
					pSystem.Simulate(0);
					pSystem.Play();
				}
			}
			if(fx2 != null)
			{
				ParticleSystem pSystem2 = fx2.GetComponent<ParticleSystem>();
				if (pSystem2 != null)
				{
					pSystem2.Simulate(0);
					pSystem2.Play();
				}
			}
		}
		lastFill = fill;
		this.bar.fillAmount = fill;
	}
}
