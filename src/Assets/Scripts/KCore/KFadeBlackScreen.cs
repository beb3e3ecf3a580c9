/*
 * Drives the alpha of a full-screen black sprite. Setting state starts a fade: FADE_IN from fully
 * clear and FADE_OUT from fully black. Update then moves the alpha by deltaTime over FADE_TIME
 * seconds. At the end it returns to NONE and calls the matching callback once.
 */
using UnityEngine;

/// <summary>
/// 闪屏用的黑幕: 淡出显示后面的画面, 淡入盖住画面, 结束时回调
/// </summary>
public class KFadeBlackScreen : MonoBehaviour
{
    public enum State
    {
        NONE,
        FADE_IN,
        FADE_OUT
    }

    public const float FADE_TIME = 1f;

    public UISprite mBlackSprite;

    public FadeInProc fadeInProc;
    public FadeOutProc fadeOutProc;

    State _state = State.NONE;
    /// <summary>
    /// Starts at 1 so that Awake shows full black before any fade is set.
    /// </summary>
    float _alpha = 1f;

    public State state
    {
        get { return _state; }
        // Setting a fade jumps the alpha to its starting end, so a fade set mid-fade restarts from
        // scratch; setting NONE leaves the alpha where it is.
        set
        {
            _state = value;
            switch (_state)
            {
                case State.FADE_IN:
                    SetAlpha(0f);
                    break;
                case State.FADE_OUT:
                    SetAlpha(1f);
                    break;
            }
        }
    }

    void Awake()
    {
        SetAlpha(_alpha);
    }

    void Update()
    {
        switch (_state)
        {
            case State.FADE_IN:
                // With FADE_TIME 1 at 60 fps, each frame adds about 0.0167, so a fade takes about
                // 60 frames.
                SetAlpha(_alpha + Time.deltaTime / FADE_TIME);
                if (_alpha >= 1f)
                {
                    // The state is reset before the callback, so a callback that starts a new fade
                    // is not overwritten.
                    _state = State.NONE;
                    if (fadeInProc != null)
                    {
                        fadeInProc();
                    }
                }
                break;

            case State.FADE_OUT:
                SetAlpha(_alpha - Time.deltaTime / FADE_TIME);
                if (_alpha <= 0f)
                {
                    _state = State.NONE;
                    if (fadeOutProc != null)
                    {
                        fadeOutProc();
                    }
                }
                break;
        }
    }

    void SetAlpha(float alpha)
    {
        // Clamping keeps the alpha in 0..1, so the end checks are reached exactly.
        _alpha = Mathf.Clamp01(alpha);
        if (mBlackSprite != null)
        {
            mBlackSprite.color = new Color(0f, 0f, 0f, _alpha);
        }
    }
}
