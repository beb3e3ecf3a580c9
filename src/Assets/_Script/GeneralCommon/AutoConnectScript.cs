/*
 * Fires a stored callback once, after a delay, but only when start has armed it and CallbackFinish
 * has also been called.
 */
using UnityEngine;
using LitJson;

public class AutoConnectScript : MonoBehaviour {
	public CommCallback _connectProc;
	//是否开始计时
	private bool _startFlag;
	private bool _callbackFinish;
    [HideInInspector]
    public float _expire_time;
    private float _countDeltaTime;
	// Use this for initialization
	void Start () {
	
	}
	void Awake(){
		_startFlag = false;
		_callbackFinish = false;
	}
	// Update is called once per frame
	void Update () {
		// Time accumulates only while both flags are set, so the countdown does not begin until
		// CallbackFinish.
		if(_startFlag && _callbackFinish){
			_countDeltaTime+=  Time.deltaTime;
			
			if(_countDeltaTime > _expire_time){
                _connectProc.Invoke();
				_countDeltaTime = 0;

                // pause clears both flags, so each arming fires the callback at most once.
                pause();
			}
			
		}
	
	}
	public void pause(){
		_startFlag = false;
		_countDeltaTime = 0;
		_callbackFinish = false;
	}
	public void start(CommCallback connectProc,float expire){
		_connectProc = connectProc;
		_expire_time = expire;
		_startFlag = true;
	}

	public void CallbackFinish(){
		_callbackFinish = true;
	}
}
