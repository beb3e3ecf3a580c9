/*
 * Controls Unity's global time scale for battle speed and for short slow-motion effects.
 * StartAction saves the current scale and slows time. UpdateFrame must run each frame; it counts
 * elapsed time and restores the saved scale when the effect ends.
 */
using UnityEngine;

public class SKTimeScale {

	public const			float 	TIME_DEFAULT 	= 1f;
	public const 			float 	TIME_NORMAL		= 1.5f;
	public const 			float 	TIME_QUICK		= 2.2f;
	public const			int 	ACTION_JUMP 	= 0;
	public const			int 	ACTION_LINER 	= 1;
	public static			int 	actionType		= ACTION_JUMP;

	public static bool		isActionTime		= false;
	public static float 	scaleRate;			//永久设置：设置特工跳转时的减速和延长时间
	public static float 	timeScaleSaved;		//保存的数值，当特工跳转完成的时候，返回该值，保障战斗时的时间比例正确

	public static void SetTimeScale(float scale)
	{
		Time.timeScale = scale;
	}
		
	public static float 	curTime;
	public static float 	actionTime;			//活动时间，当服务器返回数据时，时间延长一小段，让玩家能够看到技能跳转过程中的镜头

	public static void StartActionHit()
	{
		StartAction(ACTION_JUMP, 0.1f, 	0.005f);
	}

	public static void StartActionDead()
	{
		StartAction(ACTION_LINER, 0.1f, 	0.5f);
	}

	public static void StartAction(int type, float rate, float time)
	{
		// An effect started during another keeps the first saved scale, so overlapping effects
		// still restore the speed from before they began.
		if (!isActionTime)
		{
			timeScaleSaved 	= Time.timeScale;
		}
		actionType 		= type;
		isActionTime    = true;
		curTime         = 0;
		scaleRate 		= rate; 
		actionTime 		= time;

		// A jump drops to the slowed rate at once. A linear effect keeps the current scale until
		// UpdateFrame starts ramping it.
		if (actionType == ACTION_JUMP)
		{
			SetTimeScale(timeScaleSaved * scaleRate);
		}
	}

	public static void StopAction()
	{
		isActionTime    = false;
	}

	public static void UpdateFrame()
	{
		if (isActionTime)
		{
			// deltaTime is itself scaled, so while time is slowed the effect lasts longer in real
			// time.
			curTime 		+= Time.deltaTime;
			if (curTime 	< actionTime)
			{
				if (actionType == ACTION_LINER)
				{
					// Ramps linearly from rate up to full speed: with rate 0.1, saved scale 1.5
					// and half the time gone, the scale is (0.1 + 0.9*0.5)*1.5 = 0.825.
					SetTimeScale((scaleRate + (1 - scaleRate) * curTime / actionTime) * timeScaleSaved);
				}
			}else{
				SetTimeScale(timeScaleSaved);
				StopAction();
			}
		}
	}

	//===========================================================================================

	public static float battleTimeScale;		//记录当前战场播放的状态

	/// <summary>
	/// 战斗时间快播，同 SetTimeScale，但是指定播放速率。
	/// </summary>
	public static void BattlePlayNormal()
	{
		battleTimeScale = TIME_NORMAL;
		SetTimeScale(TIME_NORMAL);
	}

	public static void BattlePlayQuick()
	{
		battleTimeScale = TIME_QUICK;
		SetTimeScale(TIME_QUICK);
	}

	public static void BattlePlayResume()
	{
		SetTimeScale(battleTimeScale);
	}

	/// <summary>
	/// 重置所有时间级别，退出战斗时需要调用.
	/// </summary>
	public static void ResetDefault()
	{
		battleTimeScale = TIME_DEFAULT;
		SetTimeScale(TIME_DEFAULT);
	}




}
