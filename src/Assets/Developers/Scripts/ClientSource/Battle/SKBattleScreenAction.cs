/*
 * Runs the screen-action overlay shown during a battle. StartAction hides UIMain, slides in a big
 * head for the acting side and picks one of two modes. Replay mode lasts 0.5 s. Interactive mode
 * shows the SKFiveElement buttons for up to 3 s. Update advances curTime unless the overlay is
 * paused, and stops the action when time runs out or, in interactive mode, as soon as the element
 * panel has stopped. Close then restores UIMain. A single instance is registered through
 * sInitInstance, and the static wrappers reach it without checking for null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SKBattleScreenAction : MonoBehaviour
{
#region CONSTANT

	public const float		ANGER_DURA_TIME = 3f;
	public const float		ANGER_DURA_TIME_NONE = 0.5f;

#endregion

#region STATIC

	static	SKBattleScreenAction	_inst;

#endregion

#region VARIABLE

	public KConnectPanel			mConnectPanel;
	
	public GameObject		blackScreen;
	public GameObject		UIMain;
	public GameObject		bigHeadLeft;
	public GameObject		bigHeadRight;
	public SKFingerDown		fingerDown;

	public	float			curTime;
	public	float			finishTime;
	public	bool			isPlaying;
	public	int				curFrame;
	public	bool			isReplay;
	public SKFiveElement ayManager ;

	/// <summary>
	/// Maps the element array id from sGetEquipArrId to that item's index in the ayList passed to
	/// AYManagerInitStart.
	/// </summary>
	private	Dictionary<int, int>	_ayDict;
	private	bool			_isAYPlaying;
	private	int				_selecedAyId;
	private	bool			_isActive;
	private	bool			_isPause;
	
#endregion

#region UNITY CALL BACK

	void Awake()
	{
		// The click callback is registered once here, so the same handler serves every
		// StartAction.
		ayManager.InitCallBack(OnClickAYElementCallBack);
	}

	void Update ()
	{
		if(_isPause == false && isPlaying == true)
		{
			curTime += Time.deltaTime;
			// In interactive mode a click runs the scale-out tween, which calls AYManagerStop;
			// Update then sees _isAYPlaying false and stops on the next frame. Without a click the
			// action ends once curTime reaches 3 s.
			if(curTime >= finishTime || (isReplay == false && _isAYPlaying == false))
			{
				StopAction();
			}
		}	
	}

#endregion

	public void StartAction(
			int frame,
			int direction,
			int level,
			TreasureAY[]	ayList)
	{
		_isActive = true;
		_isPause = false;
		_isAYPlaying = false;
		// Shows the head for this direction first; -1 still shows the right head even though that
		// direction forces replay mode below.
		SetBigHead(direction);

		// ISPLAYING
		isPlaying = true;
		curTime = 0;
		gameObject.SetActive(true);
		// The main battle UI stays hidden until Close, not StopAction, so a stopped action leaves
		// the overlay on screen.
		UIMain.SetActive(false);
		curFrame = frame;
		

		if(SKBattleDataManager.CanScreenAction() == false || direction == -1 || ayList == null)
		{
			// BATTLE SCRREN ACTION LOG
			if(ayList == null)
				SKBattleActionData.sAddData((int)curFrame, -1);
			
			// Replay mode skips the element panel and ends after ANGER_DURA_TIME_NONE, because the
			// _isAYPlaying check in Update is bypassed when isReplay is true.
			isReplay = true;
			finishTime = ANGER_DURA_TIME_NONE;
		}
		else
		{
			// BATTLE SCRREN ACTION LOG
			SKBattleActionData.sAddData((int)curFrame, -1);
			
			isReplay = false;
			finishTime = ANGER_DURA_TIME;
			// _isAYPlaying is set true inside this call, which keeps Update from stopping the
			// action on the first frame.
			AYManagerInitStart(ayList);
		}
	}

	public void StopAction()
	{
		isPlaying = false;
		AYManagerStop();
	}

	public void Close()
	{
		if(_isActive)
		{
			_isActive = false;
			// Direction 0 hides both heads.
			SetBigHead(0);
			gameObject.SetActive(false);
			UIMain.SetActive(true);
		}
	}

	public void SetBigHead(int direction)
	{
		// Any value other than 0, 1 or -1 leaves the heads as they are.
		if(direction == 0)
		{
			bigHeadLeft.SetActive(false);
			bigHeadRight.SetActive(false);
		}
		else if(direction == 1)
		{
			bigHeadLeft.SetActive(true);
			bigHeadRight.SetActive(false);
			Vector3 pos = bigHeadLeft.transform.localPosition;
			// The resting x is set first because MoveFrom animates from the given x back to the
			// current position, so the left head slides from -180 to 280 in 0.2 s.
			pos.x = 280f;
			bigHeadLeft.transform.localPosition = pos;

			// Cancels any earlier slide so that two tweens do not fight over the same transform.
			iTween.Stop(bigHeadLeft);
			iTween.MoveFrom(bigHeadLeft, iTween.Hash(
			                                         "x", -180f,
			                                         "time", 0.2f
			                                         ));
		}
		else if(direction == -1)
		{
			bigHeadLeft.SetActive(false);
			bigHeadRight.SetActive(true);
			Vector3 pos = bigHeadRight.transform.localPosition;
			// The right head slides from 1140 back to 680 in 0.2 s.
			pos.x = 680f;
			bigHeadRight.transform.localPosition = pos;
			iTween.Stop(bigHeadRight);
			iTween.MoveFrom(bigHeadRight, iTween.Hash(
			                                          "x", 1140f,
			                                          "time", 0.2f
			                                          ));
		}
	}

#region AY

	public void AYManagerInitStart(TreasureAY[] ayList)
	{
		ayManager.gameObject.SetActive(true);
		_isAYPlaying = true;
		
		// 기물 정보 세팅
		_ayDict = new Dictionary<int, int>();
		for(int i = 0; i < ayList.Length; i++)
		{
			int arrId = SKFiveElement.sGetEquipArrId(ayList[i].id);
			// Dictionary.Add throws an ArgumentException if two items map to the same array id.
			_ayDict.Add(arrId, i);
		}

		ayManager.InitElement(ayList);
		// Resets the scale to one because the click tween leaves the panel at 2x; ScaleFrom then
		// grows it from zero to one in 0.15 s.
		ayManager.gameObject.transform.localScale = Vector3.one;		// Local...
		iTween.Stop(gameObject);
		iTween.ScaleFrom(ayManager.gameObject, iTween.Hash(
		                                              "scale", new Vector3(0, 0, 0),
		                                              "time", 0.15f
		                                              ));

		// 유물 가이드
		mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Battle);
		// When the element guide is due, it opens pointing at the first button and pauses both
		// this overlay's timer and the battle. The click callback undoes both pauses.
		if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_Battle_AY_Guide))
		{
			mConnectPanel.mNewbieTeachManager.mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_Battle_AY_Guide,
				new string[]{KMulLanguage.sGetText("S_TREASUER_GUIDE_2")},
				ayManager.btnArr[0].gameObject, true);
			_isPause = true;
			SKBattleDataManager.sSetPause(true);
		}
	}

	public void OnClickAYElementCallBack(int id)
	{
		// Ids that are not in the map start no scale-out, but the guide check below still runs.
		if(_ayDict.ContainsKey(id) == true)
		{
			int index = _ayDict[id];
			// If the choice for this frame cannot be recorded, the method returns before both the
			// scale-out and the guide close.
			if(SKBattleActionData.sSetData(curFrame, index) == false)
			{
				return;
			}

			iTween.Stop(gameObject);
			// Scales the panel to 2x over 0.15 s, then calls AYManagerStop on this object by
			// message, which ends the interactive action.
			iTween.ScaleTo(ayManager.gameObject, iTween.Hash(
			                                             "scale", new Vector3(2f, 2f, 0),
			                                             "time", 0.15f,
			                                             "oncompletetarget", gameObject,
			                                             "oncomplete", "AYManagerStop"
			                                             ));
		}

		if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_Battle_AY_Guide))
		{
			mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Battle_AY_Guide);
			_isPause = false;
			SKBattleDataManager.sSetPause(false);
		}
	}

	public void AYManagerStop()
	{
		// This guard makes the method safe to call twice, since both StopAction and the tween
		// completion call it.
		if(_isAYPlaying)
		{
			_isAYPlaying = false;
			ayManager.gameObject.SetActive(false);
		}
	}

#endregion

#region STATIC
	
	/// <summary>
	/// Called from SKBattleManager.InitAndStart; the static accessors below use whatever instance
	/// is stored here.
	/// </summary>
	public static void sInitInstance(SKBattleScreenAction inst)
	{
		_inst = inst;
	}

	public static void sRelease()
	{
		_inst = null;
	}

	public static SKBattleScreenAction sGetInst()
	{
		return _inst;
	}

	public static void sStartAction(
	                                int frame,
	                                int direction, 
	                                int level,
	                                TreasureAY[]	ayList)
	{
		// Throws a NullReferenceException if no instance has been registered or after sRelease.
		sGetInst().StartAction(frame, direction, level, ayList);
	}

	public static bool sIsPlaying()
	{
		return sGetInst().isPlaying;
	}

	public static void sClose()
	{
		sGetInst().Close();
	}

#endregion
}
