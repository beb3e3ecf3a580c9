/*
 * Manages the daily flip-card sign-in view. Awake collects the KSigninCard children once, and
 * OpenPanel re-initialises every card, refreshes the remaining-flip label, removes the input
 * blocker and marks the inventory for reload. The collider object blocks the cards while active:
 * UnEnableAllSigninCard shows it and EnableAllSigninCard hides it. IsFlipedDone reads the sign-in
 * cache, so the control panel can decide whether to show its close button.
 */
using UnityEngine;
using System.Collections;

public class KSigninPanel : MonoBehaviour
{
	public KConnectPanel mConnectPanel;
    public KSigninAndNoticeCtrlPanel mCtrlPanel;

    public UILabel mLabel_Top;
    public UILabel mLabel_Bottom;

	public GameObject mColliderObj;

    ArrayList mArrSigninCard = new ArrayList();

	[HideInInspector]
	public bool mIsFlipOver = false;

	void Start ()
    {
        Debug.Log("Start signin panel!!!!!!!");
       
	}



	void Awake()
    {
		// GetComponentsInChildren without arguments skips inactive children, so only the cards
		// active at Awake are managed.
		KSigninCard[] signinCardArray = gameObject.transform.GetComponentsInChildren<KSigninCard>();
		for(int i = 0 ; i < signinCardArray.Length ; i++)
        {
			mArrSigninCard.Add(signinCardArray[i]);
		}

        Debug.Log("sigin awake !!!hhehe");
	}

    public void OpenPanel()
    {
        this.gameObject.SetActive(true);

		mIsFlipOver = false;
		for(int i = 0 ; i < mArrSigninCard.Count ; i++)
        {
			KSigninCard kSigninCard = (KSigninCard)mArrSigninCard[i];
			kSigninCard.Init();
		}

        UpdateFlipCardNum();

		this.mColliderObj.SetActive(false);

        mLabel_Bottom.text = string.Empty;

        // The inventory is marked for reload because flipped cards can grant items.
        Summer_Cache.inventoryData.mReloadFlag = true;

    }

    public void UpdateFlipCardNum()
    {
        int remainFilpTime = ValvaVio_Caches.sSigninCache.GetTodayRemainFlipNum();

        if (remainFilpTime <= 0)
        {
            mLabel_Top.text = KMulLanguage.sGetText("S_FLIP_CARD_HINT_1");
			mLabel_Top.text = string.Empty;
        }
        else
        {
            // The hint shows today's remaining flip count when it is above zero.
            mLabel_Top.text = KMulLanguage.sGetText("S_FLIP_CARD_HINT_2", remainFilpTime + string.Empty);
        }
    }

    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
		this.mColliderObj.SetActive(false);
    }

    	public void EnableAllSigninCard()
    {
		this.mColliderObj.SetActive(false);
	}

	public void UnEnableAllSigninCard()
    {
		this.mColliderObj.SetActive(true);
	}

    public void ShowAllUnTakedCard()
    {
        for (int i = 0; i < mArrSigninCard.Count; i++)
        {
            KSigninCard kSigninCard = (KSigninCard)mArrSigninCard[i];
            kSigninCard.ShowCard();
        }
    }

	public bool IsFlipedDone()
    {
		// Done only when the remaining count is exactly 0.
		return ValvaVio_Caches.sSigninCache.GetTodayRemainFlipNum() == 0;
	}
}
