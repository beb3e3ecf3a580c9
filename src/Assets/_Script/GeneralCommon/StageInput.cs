/*
 * Scrolls the stage map panel horizontally by mouse drag, with inertia after release. Scrolling is
 * active only in STATUS_STAGE and while the newbie teaching and base info panels are hidden.
 * ResetStageInput places the panel at mCenterOff, which is derived from bgWidth and the screen
 * width in UI units. MoveMap clamps the panel's x position into the range from -mCenterOff to
 * mCenterOff.
 */
using UnityEngine;
using LitJson;
using socks_protocol_2;
public class StageInput : MonoBehaviour {
    public enum StageSceneStatus{
	    STATUS_STAGE = 0,
	    STATUS_MISSION = 1,
	};
	public GameObject StagePanelObj;
	public static StageSceneStatus status = StageSceneStatus.STATUS_STAGE;
    public static float[] stageOffset = new float[] { -40, -40, -242, -592, -592, -972, -1202, -1362, -1562, -1644, -1644 };
    public int  bgWidth;
	private float _x_offset;
	private Vector2 _latePos;
	private float _y;
	private float _z;
    private Vector3 _objPosition;
	private bool _isInertia;
	private float mCenterOff;
	
	// Use this for initialization
	void Start () {
        ResetStageInput();
	}

    public void ResetStageInput()
    {
		_y = StagePanelObj.transform.localPosition.y;
		_z = StagePanelObj.transform.localPosition.z;
		_objPosition = new Vector3(StagePanelObj.transform.localPosition.x, _y, _z);
		float ratio = KCoreManager.GetInst().sV2StrechScale.x;
		// Half of the background width beyond the visible width, e.g. bgWidth 2000, screen 1920
		// and ratio 2 give (2000 - 960) * 0.5 = 520.
		mCenterOff = (bgWidth - (Screen.width/ratio))*0.5f;
		_objPosition.x = mCenterOff;
        StagePanelObj.transform.localPosition = _objPosition;
	}
	
	// Update is called once per frame
	void Update () {
        if (KCoreManager.inst.mConnectPanel != null && KCoreManager.inst.mConnectPanel.mNewbieTeachManager.gameObject.activeSelf)
        {
			return;
		}
		if(KCoreManager.inst.mCharInfoPanelManager!=null && KCoreManager.inst.mCharInfoPanelManager.baseInfoPanel.gameObject.activeSelf){
			return;
		}
		
		
		if (StageInput.status != StageSceneStatus.STATUS_STAGE)
			return;

		if (Input.GetMouseButtonDown(0))
		{
			// A new press cancels any inertia still running.
			_isInertia = false;			
			_latePos = Input.mousePosition;
		}
		else if (Input.GetMouseButton(0))
		{
			// _x_offset keeps the last frame's drag delta, which becomes the starting inertia
			// speed after release.
			_x_offset = Input.mousePosition.x - _latePos.x;
			MoveMap(_x_offset, 0);
			_latePos = Input.mousePosition;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			_isInertia = true;
		}

		if (_isInertia)
		{
			// Inertia decays by 10% each frame and stops once the step falls below 0.1.
			_x_offset *= 0.9f;
			if (Mathf.Abs(_x_offset) < 0.1)
			{
				_isInertia = false;
			}
			else
			{
				MoveMap(_x_offset, 0);
			}
		}
        
	}

    public void ResetMap()
    {
		float x = mCenterOff;
        _objPosition.x = x;
        StagePanelObj.transform.localPosition = _objPosition;
	}

    public void MoveMap(float x, float y)
    {
		float MaxX = -mCenterOff;
		float MinX = -MaxX;
        if (KCoreManager.GetInst().sV2StrechScale.x != 0)
        {
            // Converts the screen-pixel delta into panel units; the division is skipped when the
            // scale is zero.
            x = x / KCoreManager.GetInst().sV2StrechScale.x;
        }
        // The delta is truncated to an integer, so scaled moves smaller than one unit do nothing.
        float tempX = StagePanelObj.transform.localPosition.x + (int)x;
        
        // Rightward moves are capped at mCenterOff and leftward moves at -mCenterOff; e.g. with
        // mCenterOff 520, position 510 plus 30 becomes 520.
        if (tempX > StagePanelObj.transform.localPosition.x)
        {
            if (tempX > MinX)
            {
                tempX = MinX;
            }
        }
        else if (tempX < StagePanelObj.transform.localPosition.x)
        {
            if (tempX < MaxX)
            {
                tempX = MaxX;
            }
        }
        _objPosition.x = tempX;
        
        StagePanelObj.transform.localPosition = _objPosition;
	}
    
}
