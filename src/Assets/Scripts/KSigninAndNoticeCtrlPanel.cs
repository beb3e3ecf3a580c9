/*
 * Hosts the sign-in card panel and the notice panel in one window and shows only one of them at a
 * time. Opening it pauses the real-time notice ticker, sets the title, resets the new-notice
 * counter and refreshes the main scene's hint; ClosePanel resumes the ticker. On a flip-card open,
 * the close button stays hidden until today's flips are done, and ShowCloseButton can reveal it
 * later. Pressing close while the sign-in panel is showing switches to the notices, and a second
 * press closes the window.
 */
using UnityEngine;


public class KSigninAndNoticeCtrlPanel : MonoBehaviour, KSubPanelBase
{
    public KSigninPanel mSigninPanel;
    public KNoticePanel mNoticePanel;

    public UIButton mButtonClose;

    public KMainSceneManager mMainSceneManager;

    public void OpenPanel(CommCallback closeCallback)
    {
        OpenPanel(closeCallback, false);
    }

    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
        mMainSceneManager.connectPanel.mRealTimeNoticeManager.ResumeNotice();
    }

    CommCallback mCloseCallback;
    public void OpenPanel(CommCallback closeCallback , bool toFlipCard)
    {
        this.gameObject.SetActive(true);

        string title = KMulLanguage.sGetText("S_NOTICE_TITLE");

        // The pause made here is undone only by ClosePanel.
        mMainSceneManager.connectPanel.mRealTimeNoticeManager.PauseNotice();
        mCloseCallback = closeCallback;

        if (toFlipCard)
		{
			title = KMulLanguage.sGetText("S_NOTICE_FLIP_CARD");
            mSigninPanel.OpenPanel();
            this.mNoticePanel.ClosePanel();

			if (this.mSigninPanel.IsFlipedDone())
			{
		        this.mButtonClose.gameObject.SetActive(true);
			}
			else
			{
				this.mButtonClose.gameObject.SetActive(false);
			}
		}
		else
		{
            this.mNoticePanel.OpenPanel();
            mSigninPanel.ClosePanel();
	        this.mButtonClose.gameObject.SetActive(true);
		}

        this.transform.FindChild( "BG_Layer").FindChild( "title" ).GetComponentInChildren<UILabel>().text = title;

        // Opening either view counts every notice as seen.
        KNoticeDataManager.inst.mNewNoticeNum = 0;
        this.mMainSceneManager.UpdateNewNoticeHintNum();
    }

    public void ShowCloseButton()
    {
        this.mButtonClose.gameObject.SetActive(true);
    }

    void Awake()
    {
        UIEventListener.Get(mButtonClose.gameObject).onClick = this.BtnCallback_Close;
    }

    void BtnCallback_Close(GameObject obj)
    {
        // Closing from the sign-in view shows the notices and resets the title instead of closing
        // the window.
        if (this.mSigninPanel.gameObject.activeSelf)
        {
            this.mNoticePanel.OpenPanel();
            mSigninPanel.ClosePanel();

            string title = KMulLanguage.sGetText("S_NOTICE_TITLE");

            this.transform.FindChild("BG_Layer").FindChild("title").GetComponentInChildren<UILabel>().text = title;
        }
        else
        {
            if (this.mCloseCallback != null)
            {
                this.mCloseCallback();
            }

            this.ClosePanel();

            // After the window closes, the main scene hint is set to state 2 and the main-scene
            // tutorial is attempted.
            this.mMainSceneManager.SetHintToSinginCtrl(2);

            this.mMainSceneManager.TryToOpenMainSceneTeach();
        }
    }


}
