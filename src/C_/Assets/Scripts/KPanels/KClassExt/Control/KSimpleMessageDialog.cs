/*
 * Shows a text message for a set time, then fades it out. SimpleShow activates the object, sets
 * the text and restarts the timer; Update calls CloseSimpleText when the time passes, which plays
 * a 0.3-second alpha tween that is created once and reused, and its finish calls Close to
 * deactivate the object. Showing again during a fade disables the tween and resets the panel alpha
 * to 1.
 */
using UnityEngine;

public class KSimpleMessageDialog : MonoBehaviour
{
    public UILabel mLabel_SimpleShowTextArea;
    public const float SIMPLE_TEXT_DELAY_TIME = 1.4f;
    
    /// <summary>
    /// Current display time in seconds; SimpleShow replaces it on every call.
    /// </summary>
    private float _mShowSimpleTextDelayTime = SIMPLE_TEXT_DELAY_TIME;
    private bool _mIsShowSimpleText = false;
    private float _mShowSimpleTextDelayCnt = 0;

    private TweenAlpha mAlpha;

    public void SimpleShow(string text)
    {
        SimpleShow(text, SIMPLE_TEXT_DELAY_TIME);
    }

    public void SimpleShow(string text, float showDelayTime)
    {
        gameObject.SetActive(true);
        mLabel_SimpleShowTextArea.text = text;
        _mShowSimpleTextDelayTime = showDelayTime;
        _mShowSimpleTextDelayCnt = 0;
        _mIsShowSimpleText = true;
        if (mAlpha != null) mAlpha.enabled = false;
        GetComponent<UIPanel>().alpha = 1;
    }

    void Update()
    {
        if (_mIsShowSimpleText)
        {
            _mShowSimpleTextDelayCnt += Time.deltaTime;
            if (_mShowSimpleTextDelayCnt >= _mShowSimpleTextDelayTime)
            {
                CloseSimpleText();
            }
        }
    }

    public void CloseSimpleText()
    {
        if (mAlpha == null)
        {
            GameObject go = gameObject;
            // The tween is made on first close and kept in mAlpha, so later closes only rewind and
            // replay it.
            go.AddComponent<TweenAlpha>();
            TweenAlpha ta = go.GetComponent<TweenAlpha>();
            mAlpha = ta;
            ta.from = 1;
            ta.to = 0;
            ta.duration = 0.3f;
            ta.eventReceiver = gameObject;
            // The finish handler is named by string, so renaming Close stops the object from being
            // deactivated.
            ta.callWhenFinished = "Close";
        }
        mAlpha.Reset();
        mAlpha.Play(true);
        _mIsShowSimpleText = false;

    }

    public void Close(UITweener go)
    {
        gameObject.SetActive(false);
    }
}
