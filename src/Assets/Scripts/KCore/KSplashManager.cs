/*
 * Drives the splash screen. Start hooks the fade screen so that finishing the fade-out moves to
 * CP_LOGO_SHOW. Update counts LOGO_SHOW_TIME seconds there, then asks for a fade-in, and finishing
 * the fade-in loads the login scene behind the loading screen. Start also creates the core manager
 * and turns debug output off.
 */
using UnityEngine;

public class KSplashManager : MonoBehaviour
{
    public enum State
    {
        INIT,
        CP_LOGO_SHOW,
        CHANGE_SCENE
    }

    /// <summary>
    /// Starts as INIT, which Update ignores, so nothing is timed until the fade-out callback sets
    /// CP_LOGO_SHOW.
    /// </summary>
    State state;
    public KFadeBlackScreen fadeBlackScreen;

    public const float LOGO_SHOW_TIME = 2f;
    // Use this for initialization
    void Start()
    {
        fadeBlackScreen.state = KFadeBlackScreen.State.FADE_OUT;
        fadeBlackScreen.fadeOutProc = ToLogoShow;
        fadeBlackScreen.fadeInProc = ToLoadScene;
        KCoreManager.GetInst();
        //turn off debug
        KDebug.sOnDebug = false;
    }

    float _time;

    void ToLogoShow()
    {
        state = State.CP_LOGO_SHOW;
    }

    void ToLoadScene()
    {
        KLoadManager.GoSceneWithLoading(XS_Scene.LOGIN);
    }

    void Update()
    {
        switch (state)
        {
            case State.CP_LOGO_SHOW:
                {
                    _time += Time.deltaTime;
                    if (_time >= LOGO_SHOW_TIME)
                    {
                        state = State.CHANGE_SCENE;
                        fadeBlackScreen.state = KFadeBlackScreen.State.FADE_IN;
                    }
                }
                break;

            // Nothing more happens here; the scene change waits for the fade-in callback
            // ToLoadScene.
            case State.CHANGE_SCENE:
                break;

        }
    }
}
