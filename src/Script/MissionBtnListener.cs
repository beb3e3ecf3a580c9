/*
 * Closing the mission panel hides it, sets the static stage and mission indices to -1, and
 * switches the stage scene back to its stage status.
 */
using UnityEngine;

public class MissionBtnListener : MonoBehaviour 
{
	public GameObject MissionCloseBtn;
	public GameObject StageWindow;
	public GameObject MissionWindow;

    void Start()
    {
        UIEventListener.Get(MissionCloseBtn).onClick = this.MissionCloseBtnOnClick;
        // The title label sits under the close button's parent, at Title/TitleText, and takes its
        // text from the S_MISSION_TITLE key.
        MissionCloseBtn.transform.parent.FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_MISSION_TITLE");    
    }

    // Update is called once per frame
    void Update()
    {
    }

	void MissionCloseBtnOnClick(GameObject sender) 
	{
		MissionWindow.SetActive (false);
		MissionScript.stageNum = -1;
		MissionScript.missionNum = -1;
		StageInput.status = StageInput.StageSceneStatus.STATUS_STAGE;
	}
}
