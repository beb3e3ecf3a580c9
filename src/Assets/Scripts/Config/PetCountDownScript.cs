/*
 * Counts down to an end timestamp and shows the remaining time in a label. When a bar sprite is
 * set, its x scale grows from zero to full as the countdown runs out, and the full span is
 * TRAINING_TRAINING_TIME hours. Reset starts the countdown, and Update ticks about once a second
 * and fires the optional callback when it reaches zero.
 */
using UnityEngine;
public class PetCountDownScript:MonoBehaviour
{
	public UILabel countDonwTimer;
	public UISprite timeBar;
	[HideInInspector]
	public bool start=false;
	[HideInInspector]
	public int endTime;
	private int cd_time;
	private float _countDeltaTime = 0;
	private int _countTime = 0;
	
	/// <summary>
	/// Full bar width, read once from the sprite's starting scale. -1 marks it unread, so a scale
	/// already shrunk by UpdateTimeBar is never taken as full.
	/// </summary>
	private float time_sclae_x = -1;
	
	
	private CommCallback onFinished;
	void Start()
	{
		if(timeBar!=null)
		{
			if(time_sclae_x <=0)
			{
				time_sclae_x = timeBar.transform.localScale.x;
			}
			cd_time = KGameData.sJsObjData_GameStaticValues["TRAINING_TRAINING_TIME"].toInt () * 60 * 60;
			
			UpdateTimeBar();
		}
	}
	
	void Update () {
		if( start ) {
			_countDeltaTime += Time.deltaTime;			
			if( _countDeltaTime > 1.0f ) {
				
				int nowTime = XSGameUtil.sGetNowTimestamp();
				_countTime = endTime - nowTime;
				countDonwTimer.text = KUtil.sParseTimeSeconds(_countTime,KUtil.PaseTSFormat.Colon);
				
				_countDeltaTime = 0;
				
				// The bar only updates when the remaining seconds land on a whole minute.
				if(timeBar!=null)
				 if(_countTime%60 ==0)
				{
					UpdateTimeBar();
				}
			}
			
			if( _countTime <= 0 ) {
				countDonwTimer.text = string.Empty;
				start = false;
				if(onFinished!=null)
				{
					onFinished();
				}
			}
		}
	}
	
	
	void UpdateTimeBar()
	{
		// Gives the elapsed share of cd_time. Example: full width 1, cd_time 7200 (2 hours) and
		// 1800 seconds left give 0.75. The result is clamped to the range 0 to full width.
		float x = time_sclae_x - _countTime*time_sclae_x/cd_time;
			
		if(x > time_sclae_x)
			x = time_sclae_x;
		if(x<0) 
			x = 0;
		
		timeBar.transform.localScale = new Vector3(
				x,
				timeBar.transform.localScale.y,
				timeBar.transform.localScale.z
			
			);
	}
	
	public void Reset( int _endTime ) {
		int nowTime = XSGameUtil.sGetNowTimestamp();
		endTime = _endTime;
		_countTime = endTime - nowTime;
		countDonwTimer.text = KUtil.sParseTimeSeconds(_countTime,KUtil.PaseTSFormat.Colon);
		// An end time already passed stops the countdown without calling onFinished.
		if( _countTime <= 0 ) {
			countDonwTimer.text = string.Empty;
			start = false;
			return;
		}
		start = true;
		
		
		if(timeBar!=null)
		{
			if(time_sclae_x <=0)
			{
				time_sclae_x = timeBar.transform.localScale.x;
			}
			cd_time = KGameData.sJsObjData_GameStaticValues["TRAINING_TRAINING_TIME"].toInt () * 60 * 60;
			
			UpdateTimeBar();
		}
	}
	
	public void Reset( int _endTime , CommCallback _onFinished)
	{
		this.onFinished = _onFinished;
		this.Reset(_endTime);
	}
}
