/*
 * Sets up the stage buttons found under StageBtns from MissionScript.nowMyMaxStage, unlocking
 * buttons up to that index and wiring their click handler. The static isNeedInit flag makes setup
 * run at Start and again on any frame after other code sets it true. A click switches StageInput
 * into mission status and records the chosen stage.
 */
using UnityEngine;

public class StageBtnListener : MonoBehaviour {
    public GameObject StageBtns;
    public GameObject StageWindow;
    private GameObject[] _buttonsArray;
    public static bool isNeedInit = true;
	// Use this for initialization
	void Start () {

        InitStageBtn();
	}
	
	// Update is called once per frame
	void Update () {

        if (StageBtnListener.isNeedInit)
        {
            InitStageBtn();
        }
	}
    /// <summary>
    /// 设置关卡按钮
    /// </summary>
    public void InitStageBtn() {
        if (StageBtnListener.isNeedInit)
        {
            UIButton[] StageBtnList = StageBtns.GetComponentsInChildren<UIButton>();
            _buttonsArray = new GameObject[StageBtnList.Length];

            for (int i = 0; i < StageBtnList.Length; i++)
            {

                _buttonsArray[i] = StageBtnList[i].gameObject;
                // Indices start at 0, so stages 0 through nowMyMaxStage inclusive are unlocked;
                // e.g. a maximum of 2 unlocks the first three buttons.
                if (i <= MissionScript.nowMyMaxStage)
                {
                    _buttonsArray[i].transform.FindChild("Background").GetComponent<UISprite>().spriteName = "2";
                    _buttonsArray[i].transform.FindChild("Word").GetComponent<UISprite>().spriteName = "stage" + (i + 1);
                    _buttonsArray[i].GetComponent<BoxCollider>().enabled = true;
                    UIEventListener.Get(_buttonsArray[i]).onClick = StageBtnOnClick;
                }
                else {
                    _buttonsArray[i].transform.FindChild("Background").GetComponent<UISprite>().spriteName = "3";
                    _buttonsArray[i].transform.FindChild("Word").GetComponent<UISprite>().spriteName = "stage" + (i + 1) + "_locked";
                    // Locked buttons lose their collider, so they receive no clicks, even though
                    // an earlier onClick assignment is left in place.
                    _buttonsArray[i].GetComponent<BoxCollider>().enabled = false;
                }
                
            }
        }
        // The flag is cleared even when no setup ran.
        StageBtnListener.isNeedInit = false;
    }

    void StageBtnOnClick(GameObject sender)
    {
        StageInput.status = StageInput.StageSceneStatus.STATUS_MISSION;
        MissionScript.IsStageInit = true;
        string name = sender.name;
        // The button name must be "Stage" followed by a 1-based number; "Stage3" gives stageNum 2.
        MissionScript.stageNum = int.Parse(name.Substring("Stage".Length))-1;
    }
}
