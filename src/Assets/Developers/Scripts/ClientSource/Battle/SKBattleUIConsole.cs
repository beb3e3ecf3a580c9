/*
 * Battle control console. Awake wires click listeners for two property panels, their buttons, two
 * combo panels and the state buttons, so each of those arrays needs at least two entries. Opening
 * the property panels closes the combo panels and the reverse, and the combo state is read from
 * tweenCombo[0]. The other methods set explanation texts, show or hide the replay label and
 * button, strip controls for story battles, and start or stop the play-button blink.
 */
using UnityEngine;

public class SKBattleUIConsole : MonoBehaviour
{
	public UIButton		btnPlay;
	public UISprite		btnPlaySprite;
	public UIButton		btnReplay;
	public UIButton		btnStop;
	
	public GameObject	replayObj;
	public GameObject	propertyLeft;
	public GameObject	propertyRight;

	public GameObject	labelComboP;
	public UILabel		labelComboExplainLeft;
	public UILabel		labelComboExplainRight;
	
	public UITweener[]	tweenProperty;
	public UITweener[]	tweenPropertyBtn;
	public UITweener[]	tweenCombo;	//labelCombo1 2Pos
	public UIEventListener[]	eventState;	//labelState1 2ButtonPos

	void Awake()
	{
		for(int i = 0; i < 2; i++)
		{
			UIEventListener.Get(tweenProperty[i].gameObject).onClick = EventPropertyOnClik;
			UIEventListener.Get(tweenPropertyBtn[i].gameObject).onClick = EventPropertyBtnOnClik;
			
			UIEventListener.Get(tweenCombo[i].gameObject).onClick = EventComboOnClik;
			eventState[i].onClick = EventStateOnClik;
		}
	}
	
	public void EventPropertyOnClik(GameObject gObj)
	{
		PropertyTweenPlay(false);
	}

	public void EventPropertyBtnOnClik(GameObject gObj)
	{
		// When the property teach step closes, this resumes the battle that was paused for it.
		if(KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Battle_Property))
		{
			SKBattleDataManager.sSetPause(false);
		}
		PropertyTweenPlay(true);
		ComboTweenPlay(false);
	}
	
	public void EventComboOnClik(GameObject gObj)
	{
		ComboTweenPlay(false);
	}

	public void EventStateOnClik(GameObject gObj)
	{
		// A tweenFactor above zero means the combo panel is open or opening, so this click closes
		// it; otherwise it opens the combo panel and closes the property panel.
		if(tweenCombo[0].tweenFactor > 0f)
		{
			ComboTweenPlay(false);
		}
		else
		{
			ComboTweenPlay(true);
			PropertyTweenPlay(false);
		}
	}

	public void PropertyTweenPlay(bool forward)
	{
		for(int i = 0; i < 2; i++)
		{
			tweenProperty[i].Play(forward);
			tweenPropertyBtn[i].Play(forward);
		}
	}

	public void ComboTweenPlay(bool forward)
	{
		for(int i = 0; i < 2; i++)
		{
			tweenCombo[i].Play(forward);
		}
	}

	public void SetComboExplainLeft(string text)
	{
		labelComboExplainLeft.text = text;
	}

	public void SetComboExplainRight(string text)
	{
		labelComboExplainRight.text = text;
	}

	public void SetPlaySprite(string name)
	{
		btnPlaySprite.spriteName = name;
	}

	public void SetBtnReplay(bool show)
	{
		// The replay label follows the button's visibility.
		SetReplayLabel(show);
		btnReplay.gameObject.SetActive(show);
	}

	public void SetReplayLabel(bool isReplay)
	{
		replayObj.SetActive(isReplay);
	}

	public void SetStoryBattle(bool isStory)
	{
		// Passing false changes nothing, so the hidden controls are not restored.
		if(isStory == true)
		{
			propertyLeft.SetActive(false);
			propertyRight.SetActive(false);
			SetReplayLabel(false);

			btnPlay.gameObject.SetActive(false);
			btnReplay.gameObject.SetActive(false);
			btnStop.gameObject.SetActive(false);
		}
	}

	public void SetBtnPlayBlink()
	{
		UITweener ut = btnPlay.GetComponent<UITweener>();
		// Enabling the play button's tweener starts the blink; ResetBtnPlay disables it again.
		ut.enabled = true;
	}


	public void ResetBtnPlay()
	{
		UITweener ut = btnPlay.GetComponent<UITweener>();
		ut.enabled = false;
		// Restores opaque white after the blink stops.
		btnPlaySprite.color = new Color(1f, 1f, 1f, 1f);
	}

}
