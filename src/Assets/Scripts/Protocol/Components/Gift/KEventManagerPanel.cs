/*
 * Shows a scrollable list of hints for the events the cache reports as available, each with a
 * button that closes this panel and opens the matching sub panel. OpenPanel rebuilds the list from
 * the template row, and the caller's close callback is stored for later. Each button's name holds
 * its event id as text, and BtnCallback_Enter parses it back to pick the destination. Every way
 * out goes through BtnCallback_Close, which runs the stored callback and then hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class KEventManagerPanel : MonoBehaviour,KSubPanelBase
{
	/// <summary>
	/// Template row that is cloned for each hint; it is left inactive between openings.
	/// </summary>
	public GameObject mHintBase;
	public UIButton mButton_Close;
	public UISprite mSPR_BG;
	public GameObject mHintParent;

	private CommCallback mCloseCallback;
	/// <summary>
	/// Rows built by the last OpenPanel; they are destroyed at the start of the next one.
	/// </summary>
	public List<GameObject> mHintObjs = new List<GameObject> ();

	/// <summary>
	/// The callback is kept until the panel closes; passing null means closing runs no callback.
	/// </summary>
	public void OpenPanel(CommCallback closeCallback)
	{
		KCoreManager.sGetConnectPanel().mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New2_ClickGiftHintMark);
		mCloseCallback = closeCallback;
		gameObject.SetActive (true);
		transform.FindChild("Anchor").FindChild("Title").GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_GIFT_TAKE_ASSISTANT_TITLE");
		int[] arrayEvent = ValvaVio_Caches.sEventCache.GetAvailableEvent();
		int count = arrayEvent.Length;
		// The template is turned on while cloning so that the clones start active; it is turned
		// off again once the loop ends.
		mHintBase.gameObject.SetActive (true);
		mHintBase.transform.FindChild ("Button_Enter").GetComponentInChildren<UILabel> ().text = KMulLanguage.sGetText ("S_GOTO");
		for (int i = 0; i < mHintObjs.Count; i++) 
		{
			// The row is detached before Destroy so that it leaves the grid at once, because Unity
			// only destroys objects at the end of the frame.
			mHintObjs[i].transform.parent = null;
			Destroy (mHintObjs [i]);
		}
		mHintObjs.Clear ();
		GameObject giftPanel = null;
		// The array is indexed by event id, so its order must follow the ids returned by
		// GetAvailableEvent, and an id past its end throws here.
		string[] hintTexts = new string[]{
			"目标礼包可领取",
			KMulLanguage.sGetText ("S_GIFT_EVENT_VIP"),
			KMulLanguage.sGetText ("S_GIFT_EVENT_MONTHLY_CARD"),
			KMulLanguage.sGetText ("S_GIFT_EVENT_GIFT_PANEL"),
			KMulLanguage.sGetText ("S_GIFT_EVENT_TRANNING_OVER"),
			KMulLanguage.sGetText ("S_GIFT_EVENT_LOTTERY"),
			KMulLanguage.sGetText ("S_GIFT_EVENT_DAY_30"),
			KMulLanguage.sGetText ("S_GIFT_EVENT_DAILY_QUEST"),
            KMulLanguage.sGetText ("S_GIFT_EVENT_FIRST_CHARGE"),

            KMulLanguage.sGetText ("S_GIFT_EVENT_RECOVER_AP"),
            KMulLanguage.sGetText ("S_GIFT_EVENT_LEVEL_UP"),
            KMulLanguage.sGetText ("S_GIFT_EVENT_INVITE_FRIEND"),
            KMulLanguage.sGetText ("S_GIFT_EVENT_SINGIN"),
            KMulLanguage.sGetText ("S_GIFT_EVENT_CONSUME"),
            KMulLanguage.sGetText ("S_GIFT_EVENT_GROW_PLAN"),
            KMulLanguage.sGetText ("S_GIFT_EVENT_CHARGE_GOLD")
		};


        Transform grid = mHintParent.transform.FindChild ("grid");
        int posY = 0;
        int space = 88;
        // Rows are placed 88 units apart from the grid origin, so three events give y values of 0,
        // 88 and 176.
        for (int i = 0; i < arrayEvent.Length; i++) 
		{
			GameObject newGo = Instantiate(mHintBase) as GameObject;
			newGo.transform.parent = grid;
			newGo.transform.localScale = Vector3.one;
			newGo.transform.localPosition = Vector3.zero;
            newGo.transform.localPosition = new Vector3 (0, posY, 0);
            posY += space;
			UILabel label = newGo.transform.FindChild("Label").GetComponent<UILabel>();
			UIButton button = newGo.transform.FindChild ("Button_Enter").GetComponent<UIButton> ();
            // The event id is kept in the button name because the click handler only receives the
            // GameObject.
            button.name = ""+arrayEvent [i];
            // The button for event id 10 is remembered so that the newbie teach step can point at
            // it after the list is built.
            if (arrayEvent[i] == 10)
            {
                giftPanel = button.gameObject;
            }
            UIEventListener.Get (button.gameObject).onClick = BtnCallback_Enter;

			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			sb.Append ("[ffff00]");
            sb.Append (hintTexts[arrayEvent[i]]);
			sb.Append ("!");
			label.text = sb.ToString ();
			mHintObjs.Add (newGo);
		}
		mHintBase.gameObject.SetActive (false);
		// The scroll position and panel are reset so that the rebuilt rows show from the top.
		mHintParent.GetComponent<UIDraggablePanel> ().ResetPosition ();
		GetComponent<UIPanel> ().Refresh ();

        if (giftPanel != null)
        {
            KCoreManager.sGetConnectPanel().mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New2_ClickGiftHintEnterActivityLevelUp,giftPanel);
        }
	}

	void Awake()
	{
		UIEventListener.Get (mButton_Close.gameObject).onClick = BtnCallback_Close;
	}

	void BtnCallback_Enter(GameObject go)
	{
		// The button name written in OpenPanel is parsed back here; an id with no case below falls
		// to default and does nothing.
		KEventType type = (KEventType)int.Parse(go.name);
        KConnectPanel connectPanel = KCoreManager.inst.mConnectPanel;
		KMainSceneManager mainSceneManager = KCoreManager.inst.mMainSceneManager;
        string word = "00";
        int level = 1000;
		switch (type) 
		{
		case KEventType.Achievement:
			// Each case closes this panel first, so the close callback runs before the next sub
			// panel opens.
			BtnCallback_Close (null);
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.ACHIEVEMENT);
			break;
		case KEventType.VIP:
			BtnCallback_Close (null);
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.CHARGE, 1);
			break;
		case KEventType.MonthlylCard:
			BtnCallback_Close (null);
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.MONTHLYGOLD);
			break;
		case KEventType.GiftPanel:
			BtnCallback_Close (null);
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.GIFT);
			break;
		case KEventType.TraningOver:
                word = "TRAINING_LV_LIMIT";
			// The threshold is the configured value minus one and the check is strict. With a
			// configured value of 20, level becomes 19, so a character at level 18 gets the
			// message and one at level 19 goes through.
			level = KGameData.sJsObjData_GameStaticValues [word].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < level)
			{
                    connectPanel.mSimpleMessageDialog.SimpleShow (GetUnOpenModuleStr (level));
				return;
			}
			BtnCallback_Close (null);
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.TRAINING_ROOM);
			break;
		case KEventType.LotteryPanel:
                word = "REWARD_SOUL_LEVEL";
                level = KGameData.sJsObjData_GameStaticValues[word].toInt() - 1;
			if (ValvaVio_Caches.sCharData.mLevel < level)
			{
                    connectPanel.mSimpleMessageDialog.SimpleShow (GetUnOpenModuleStr (level));
				return;
			}
			BtnCallback_Close (null);
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.LOTTERY);
			break;
		case KEventType.Dayt30Gift:
                BtnCallback_Close(null);
                mainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.Day30Gift);
			break;
		case KEventType.DailyQuest:
			BtnCallback_Close (null);
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.DAILY_QUEST);
			break;
            case KEventType.FirstChargeGift:
                BtnCallback_Close(null);
                mainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.FirstCharge);
                break;
            case KEventType.ACT_RecoverAP:
			BtnCallback_Close (null);
                int value0 = 0;
			// Activity entries all open the same sub panel and differ only in the integer passed
			// with it.
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.ACTIVITY,value0);
			break;
            case KEventType.ACT_LevelUp:
                // The newbie teach step started in OpenPanel is closed here, before the panel is
                // hidden.
                connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New2_ClickGiftHintEnterActivityLevelUp);
                BtnCallback_Close(null);
                int leveupType = 1;
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.ACTIVITY,leveupType);
			break;
            case KEventType.ACT_InviteFriend:
                BtnCallback_Close(null);
                int value2 = 2;
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.ACTIVITY,value2);
			break;
		case KEventType.ACT_Signin:
			BtnCallback_Close (null);
                int value3 = 3;
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.ACTIVITY,value3);
			break;
		case KEventType.ACT_ConsumeGold:
			BtnCallback_Close (null);
                int value6 = 5;
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.ACTIVITY,value6);
			break;
		case KEventType.ACT_ChargeGold:
			BtnCallback_Close (null);
                int value8 = 7;
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.ACTIVITY,value8);
			break;
		case KEventType.ACT_GrowPlan:
			BtnCallback_Close (null);
                int value7 = 6;
			mainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.ACTIVITY,value7);
			break;
        default:
            break;
		}
	}

	string GetUnOpenModuleStr(int needLevel)
	{
		// One is added back to undo the minus one above, so a threshold of 19 is shown as 20.
		return KMulLanguage.sGetText ("S_MODULE_LEVEL_REQUIRE", new string[] {"" + (needLevel + 1)});
	}

	public void ClosePanel()
	{
		BtnCallback_Close (null);
	}

	/// <summary>
	/// The parameter is not used, so the other methods call this with null.
	/// </summary>
	void BtnCallback_Close(GameObject go)
	{
		if (mCloseCallback != null)
			mCloseCallback ();

		gameObject.SetActive (false);
	}

}
