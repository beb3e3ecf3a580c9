/*
 * Shows the seconds left until startTime + cdTime, measured against XSGameUtil's current
 * timestamp. It checks every frame but rewrites the label only when the whole second changes. At
 * zero it clears the label, stops, and calls the finish callback once.
 */
using UnityEngine;

/// <summary>
/// 倒计时显示：从 startTime 开始计 cdTime 秒，结束时清空文字并回调。
/// </summary>
public class SCountDownScript : MonoBehaviour
{
	public UILabel timeLabel;

	private int mEndTime;
	private int mLastRemain = -1;
	private bool mStart = false;
	private CommCallback mOnFinished;

	public void Reset(int startTime, int cdTime)
	{
		Reset(startTime, cdTime, null);
	}

	public void Reset(int startTime, int cdTime, CommCallback onFinished)
	{
		this.mOnFinished = onFinished;
		// For example, startTime 1000 and cdTime 60 with a current time of 1030 leaves 30 seconds.
		this.mEndTime = startTime + cdTime;
		// -1 never equals a positive remainder, so the first check always writes the label.
		this.mLastRemain = -1;
		this.mStart = true;
		this.UpdateTime();
	}

	void Update()
	{
		if(this.mStart)
		{
			this.UpdateTime();
		}
	}

	private void UpdateTime()
	{
		int remain = this.mEndTime - XSGameUtil.sGetNowTimestamp();
		if(remain <= 0)
		{
			this.timeLabel.text = string.Empty;
			this.mStart = false;
			if(this.mOnFinished != null)
			{
				// Cleared before the call, so a Reset made inside the callback keeps its new
				// callback and the old one cannot run twice.
				CommCallback callback = this.mOnFinished;
				this.mOnFinished = null;
				callback();
			}
			return;
		}

		if(remain != this.mLastRemain)
		{
			this.mLastRemain = remain;
			this.timeLabel.text = KUtil.sParseTimeSeconds(remain, KUtil.PaseTSFormat.Colon);
		}
	}
}
