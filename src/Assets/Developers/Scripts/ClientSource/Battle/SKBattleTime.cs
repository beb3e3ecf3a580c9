/// <summary>
/// An integer battle clock. It starts paused with a frame time of zero. Each unpaused UpdateTime
/// adds frameTime to curTime and counts one frame. SetTimeScale takes the smaller of the two action
/// times and divides it by 15 with truncation, so 3000 and 4500 give 200 per frame. Resetting the
/// time pauses the clock but keeps the frame count.
/// </summary>
public class SKBattleTime
{
	public	const int	SPEED_STANDARD = 10000000;
	public	const int	ACTION_FRAME_COUNT = 15;
	public	int			curTime;		// 현재시간
	public	int			deltaTime;		// 한 tick에 지난 시간
	public	int			frameTime;		// 한 FRAME당 소비되는 시간 (속도관련)
	public	bool		pause;			// 일시정지
	public	int			frameCount;		// 현재 배틀에서 Frame 수

	public SKBattleTime()
	{
		ResetTime();
		ResetFrameCount();
	}

	public void ResetTime()
	{
		curTime = 0;
		deltaTime = 0;
		frameTime = 0;
		pause = true;
	}

	public void ResetFrameCount()
	{
		frameCount = 0;
	}

	public void UpdateTime()
	{
		deltaTime = 0;

		if(pause)
		{
			return;
		}

		deltaTime = frameTime;
		curTime += deltaTime;
		frameCount ++;
	}

	public void SetTimeScale(int selfActionTime, int opActionTime)
	{
		UnityEngine.Debug.Log("TimeScale ActionTime: " + selfActionTime + " | " + opActionTime);

		int actionTime = (selfActionTime < opActionTime) ? selfActionTime : opActionTime;
		frameTime = actionTime / ACTION_FRAME_COUNT;

	}

	public void Pause()
	{
		pause = true;
	}

	public void Resume()
	{
		pause = false;
	}
}
