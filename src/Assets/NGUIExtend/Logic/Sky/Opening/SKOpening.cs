/*
 * Runs the opening sequence as a state machine: an intro screen, a comic sequence, a screen shown
 * once the open-battle request returns, and an end screen, then loads the main scene. The static
 * curStatus selects what Update does each frame and survives scene loads, so after the battle
 * request the opening scene reloads and Start resumes at the third part. Each part ends with a
 * click once a skip label appears; Part0End and Part2End set the status to None, fade the screen
 * to black and Invoke the next part after FADE_TIME. Word and comic animations chain themselves
 * through iTween callbacks named in the tween hashes.
 */
using LitJson;
using UnityEngine;

public class SKOpening : MonoBehaviour {

    public KConnectPanel connectPanel;
    public GameObject part0;
    public GameObject part1;
    public GameObject part2;

    public UILabel labelStart;
    public UILabel labelEnd;
    public UILabel labelSkip;

    public tk2dSprite[] wordArr;
    public tk2dSprite[] comicArr;
    public tk2dSprite comicEnd;

    /// <summary>
    /// Both indices start at -1 so the first ShowNextWord or ShowNextSprite call moves to element
    /// 0.
    /// </summary>
    int wordId = -1;
    int sprit_id = -1;

    /// <summary>
    /// Seconds for each camera fade and for the wait before the next part starts.
    /// </summary>
    public const float FADE_TIME = 2f;

    public enum Status {
        None = 0,
        Part0,
        Part1,
        Part2,
        Part3
    }
    /// <summary>
    /// Static, so a value set before a scene load is still there for the next instance's Start.
    /// </summary>
    public static Status curStatus = Status.Part0;

    void Awake() {
        labelStart.text = KMulLanguage.sGetText("S_OPEN_START");
        labelEnd.text = KMulLanguage.sGetText("S_OPEN_END");
        labelSkip.text = KMulLanguage.sGetText("S_OPEN_SKIP");
    }

    void Start() {
        // When OpenBattleCallBack has set Part2 before reloading this scene, the intro and comics
        // are skipped.
        if(curStatus == Status.Part2) {
            StartPart2();
        }
        else {
            StartPart0_2();
        }
    }

    /// <summary>
    /// None, set during the fades between parts, matches no branch, so clicks do nothing until the
    /// next part starts.
    /// </summary>
    void Update() {
        if (curStatus == Status.Part0) {
            UpdatePart0_2();
        }
        else if (curStatus == Status.Part1) {
            UpdatePart1();
        }
        else if (curStatus == Status.Part2) {
            UpdatePart2();
        }
        else if (curStatus == Status.Part3) {
            UpdatePart3();
        }
    }

    /// <summary>
    /// Guards UpdatePart1 so only the first click after the comics starts the battle request.
    /// </summary>
    bool hasClick;
    float part0Time;
    float part2RunTime;
    float part3RunTime;

    /// <summary>
    /// Starts from opaque black and clears over FADE_TIME, revealing the scene; sSetCameraFadeIn
    /// does the reverse and ends on black.
    /// </summary>
    public static void sSetCameraFadeOut() {
        CameraFade tfade = sCreateCameraFade();
        tfade.SetScreenOverlayColor(new Color(0f, 0f, 0f, 1.0f));
        tfade.StartFade(new Color(0f, 0f, 0f, 0.0f), FADE_TIME);
    }

    public static void sSetCameraFadeIn() {
        CameraFade tfade = sCreateCameraFade();
        tfade.SetScreenOverlayColor(new Color(0f, 0f, 0f, 0f));
        tfade.StartFade(new Color(0f, 0f, 0f, 1.0f), FADE_TIME);
    }

    /// <summary>
    /// Each fade gets a new GameObject with its own CameraFade.
    /// </summary>
    private static CameraFade sCreateCameraFade() {
        GameObject obj = new GameObject();
        obj.name = "Camera Fade Obj";
        obj.AddComponent<CameraFade>();
        return obj.GetComponent<CameraFade>();
    }

    public void StartPart0() {
        curStatus = Status.Part0;
        part0.SetActive(true);
        wordId = -1;
        ShowNextWord();
        labelSkip.gameObject.SetActive(false);
        sSetCameraFadeOut();
    }

    /// <summary>
    /// Fades each word in over 1.5 seconds and chains to the next word from the tween's completion;
    /// past the last word it starts one more FADE_TIME tween with its own completion callback and
    /// stops chaining.
    /// </summary>
    public void ShowNextWord() {
        wordId++;

        float tDelay = 0;
        if (wordId >= wordArr.Length) {
            iTween.MoveBy(gameObject, iTween.Hash("time", FADE_TIME, "oncomplete", "End"));
            return;
        }

        // Words 3 and 7 wait an extra 1.5 seconds before fading in.
        if (wordId == 3 || wordId == 7) {
            tDelay = 1.5f;
        }

        // Fade
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f,
                                               "delay", tDelay,
                                               "time", 1.5f,
                                               "onupdate", "UpdateColor",
                                               "oncomplete", "ShowNextWord"
                                               )
                                              );
    }

    public void UpdateColor(float val) {
        // Guards the index once ShowNextWord has moved past the last word.
        if (wordId >= wordArr.Length) return;
        wordArr[wordId].color = new Color(1f, 1f, 1f, val);
    }

    void UpdatePart0() {
        // Skip becomes available from the sixth word on, when wordId exceeds 4.
        if (wordId > 4) {
            labelSkip.gameObject.SetActive(true);
            if (Input.GetMouseButtonDown(0)) {
                Part0End();
            }
        }
    }

    public void Part0End() {
        curStatus = Status.None;
        sSetCameraFadeIn();
        // Invoke calls StartPart1 by name once the fade to black has finished.
        Invoke("StartPart1", FADE_TIME);
        labelStart.gameObject.SetActive(false);
    }

    //PART_0 旧的开头
    public void StartPart0_2() {
        curStatus = Status.Part0;
        part0.SetActive(true);
        labelStart.gameObject.SetActive(true);
        labelSkip.gameObject.SetActive(false);
        sSetCameraFadeOut();
        part0Time = 0;
    }

    void UpdatePart0_2() {
        part0Time += Time.deltaTime;
        // The skip label and click only work after 5 seconds on the intro screen.
        if (part0Time > 5) {
            labelSkip.gameObject.SetActive(true);
            if (Input.GetMouseButtonDown(0)) {
                Part0End();
            }
        }
    }

    // PART_1 CG
    public void StartPart1() {
        curStatus = Status.Part1;
        part0.SetActive(false);
        part1.SetActive(true);
        sprit_id = -1;
        // Stops tweens still running on this object so their callbacks can't advance the word
        // chain while the comic chain uses the same object.
        iTween.Stop(gameObject);
        ShowNextSprite();
        labelSkip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each comic step starts a tween whose completion calls ShowNextSprite again; oncompletetarget
    /// sends that call back to this object when the tween runs on a comic.
    /// </summary>
    public void ShowNextSprite() {
        sprit_id++;
        float tDelay = 0.5f, tTime = 0.8f;
        // After the last comic the skip label appears and comicArr[3] shakes, so at least four
        // comics are needed.
        if (sprit_id >= comicArr.Length) {
            labelSkip.gameObject.SetActive(true);
            iTween.ShakePosition(comicArr[3].gameObject, iTween.Hash(
                                        "amount", new Vector3(30f, 30f, 1),
                                        "time", 0.3f, "oncompletetarget", gameObject));
            return;
        }
        else if (sprit_id == 0) {
            // The first comic fades in where it stands by driving its alpha from 0 to 1.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f,
                                                   "delay", 0.0f,
                                                   "time", tTime,
                                                   "onupdate", "UpdateSpriteColor",
                                                   "oncomplete", "ShowNextSprite"));
        }
        else if (sprit_id == 1) {
            // The second and third comics slide in, to x 720 and to y 160.
            iTween.MoveTo(comicArr[sprit_id].gameObject,
                iTween.Hash("x", 720, "delay", tDelay, "time", tTime, "oncomplete", "ShowNextSprite", "oncompletetarget", gameObject));
        }
        else if (sprit_id == 2) {
            iTween.MoveTo(comicArr[sprit_id].gameObject,
                iTween.Hash("y", 160, "delay", tDelay, "time", tTime, "oncomplete", "ShowNextSprite", "oncompletetarget", gameObject));
        }
        else {
            // Later comics fade in over 0.3 seconds while scaling to full size over 0.8 seconds;
            // only the scale tween advances the chain, so sprit_id still names the fading comic
            // for the whole fade.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f,
                                                   "delay", tDelay,
                                                   "time", 0.3f,
                                                   "onupdate", "UpdateSpriteColor"));
            iTween.ScaleTo(comicArr[sprit_id].gameObject,
               iTween.Hash("scale", new Vector3(1f, 1f, 1f), "delay", tDelay, "time", tTime,
                           "oncomplete", "ShowNextSprite", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeInQuint));
        }
    }

    public void UpdateSpriteColor(float val) {
        // Ignores updates once sprit_id has run past the last comic.
        if (sprit_id < comicArr.Length) {
            comicArr[sprit_id].color = new Color(1f, 1f, 1f, val);
        }
    }

    public void UpdatePart1() {
        // Clicks count only after every comic has been shown.
        if (sprit_id >= comicArr.Length && Input.GetMouseButtonDown(0) && !hasClick) {
            hasClick = true;
            StartOpenBattle();
        }
    }

    public void StartOpenBattle() {
        SKBattleDataManager.sStartOpenBattle(connectPanel, OpenBattleCallBack);
    }

    void OpenBattleCallBack(object obj) {
        // Sets the static status to Part2 alongside the scene reload so the next instance's Start
        // picks up at StartPart2.
        KLoadManager.GoSceneWithLoading(XS_Scene.OPENNING, null);
        curStatus = Status.Part2;
    }

    // Part2 演员表/游戏画面
    public void Part1End() {
        curStatus = Status.None;
        part1.SetActive(false);
        Invoke("StartPart2", FADE_TIME);
    }

    public void StartPart2() {
        curStatus = Status.Part2;
        part2.SetActive(true);
        part2RunTime = 0;
        labelSkip.gameObject.SetActive(false);
        sSetCameraFadeOut();
    }

    public void UpdatePart2() {
        part2RunTime += Time.deltaTime;
        // After 2 seconds the skip label shows and a click leads to the end screen.
        if (part2RunTime > 2) {
            labelSkip.gameObject.SetActive(true);
            if (Input.GetMouseButtonDown(0)) {
                Part2End();
            }
        }
    }


    public void Part2End() {
        curStatus = Status.None;
        sSetCameraFadeIn();
        Invoke("StartPart3", FADE_TIME);
    }

    public void StartPart3() {
        curStatus = Status.Part3;
        part2.SetActive(false);
        // The end screen reuses the intro object, now with the end label shown.
        part0.SetActive(true);
        labelEnd.gameObject.SetActive(true);

        part3RunTime = 0;
        labelSkip.gameObject.SetActive(false);
        sSetCameraFadeOut();
    }

    public void UpdatePart3() {
        part3RunTime += Time.deltaTime;
        if (part3RunTime > 2) {
            labelSkip.gameObject.SetActive(true);
            if (Input.GetMouseButtonDown(0)) {
                Part3End();
            }
        }
    }

    public void Part3End() {
        curStatus = Status.None;
        OpeningFinish();
    }

    public void OpeningFinish() {
        // The loader is told to record the login server, and the core manager is flagged that this
        // login goes to the main scene.
        KNetLoader_ToMainScene netLoader = new KNetLoader_ToMainScene();
        netLoader.mRecordLoginServer = true;
        KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, netLoader);
        KCoreManager.GetInst().mLoginToMainScene = true;
    }

}
