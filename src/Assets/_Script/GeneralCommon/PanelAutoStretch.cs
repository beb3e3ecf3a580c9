/*
 * At Start, scales ClipPosition and ClipSize from a 960x640 layout to the current screen size and
 * writes the result into the UIPanel clip range.
 */
using UnityEngine;

public class PanelAutoStretch : MonoBehaviour {

	public GameObject MissionBox;
    public Vector2 ClipPosition;
	public Vector2 ClipSize;
	private UIPanel PanelScript;

	// Use this for initialization
	void Start () {

        print("transform:"+transform.localScale.x + "   "+transform.localScale.y);

		PanelScript = transform.GetComponent<UIPanel>();

        // For example, a 1920-wide screen with ClipSize.x 400 gives 1920*400/960 = 800.
        float tempSizeX = (float)Screen.width* (float)ClipSize.x / 960;
        float tempSizeY = (float)Screen.height * (float)ClipSize.y / 640;

        float tempPositionX = (float)Screen.width * (float)ClipPosition.x / 960 ;
        float tempPositionY = (float)Screen.height * (float)ClipPosition.y / 640;

        print("old:" + PanelScript.clipRange);
		PanelScript.clipRange = new Vector4(tempPositionX, tempPositionY, tempSizeX, tempSizeY);
        print("new:" + PanelScript.clipRange);


	}
}
