/*
 * Scrolls the main scene map with the mouse and shakes it on request. Update ignores input for 0.5
 * s after MapInit, then casts a ray from the UI camera; if it hits a collider within 6.5 units,
 * the drag state is reset and the map does not move. Otherwise UpdateSmoothMoveCamera runs. It
 * moves the map through the inherited scroll while the button is held, and a quick release starts
 * a glide that slows each frame. SetShake arms a shake that UpdateShake, driven by UpdateFrame,
 * plays as offsets from shakePrevPos.
 */
using System;
using SmoothMoves;
using UnityEngine;

public class KMainSceneMap : KMapBase
{
	
	private const float mCloudMoveTime = 312f;
	
	private const float mCloudMoveDistance = 1200f;

	private bool _smoothMoveCam;
	
	private Vector3 _smoothMoveCamStartPos;
	
	/// <summary>
	/// Per-frame glide step. It is set to a fifth of the drag distance on release and multiplied by
	/// 0.9 each frame.
	/// </summary>
	private float _smoothMoveCamDeltaX;
	
	private float _smoothMoveCamDeltaY;
	
	/// <summary>
	/// Counts the frames the button was held. It is compared on release to decide whether the drag
	/// was quick enough to glide.
	/// </summary>
	private int _smoothMoveCamCnt;
	
	/// <summary>
	/// Mouse position on the previous frame of a drag, so each held frame scrolls only by the
	/// latest movement.
	/// </summary>
	private Vector3 _dragCamStartPos;
	
	private bool _inMoveCamMode;

    /// <summary>
    /// -1 means no shake is running; otherwise it counts the shake steps already applied.
    /// </summary>
    private int _shakeCnt = -1;	
	
	private int _shakeMaxCnt;
	
	private int _shakeType;
	
	private float _shakeScreenX;
	
	private float _shakeScreenY;
	
	public Vector3 shakePrevPos;
	
	/// <summary>
	/// Row = shake type. Each row holds four (x, y) offset pairs, read in turn by UpdateShake.
	/// </summary>
	public static int[,] sf_arr_iShakeSeq = new int[,]
	{
		{
			0,
			-4,
			0,
			3,
			0,
			-3,
			0,
			2
		},
		{
			4,
			0,
			0,
			-4,
			-4,
			0,
			0,
			-4
		}
	};
	
	public GameObject mDragMoveColliderBox;
	
	private Transform _mDistantViewTrans;
	
	public GameObject mBigCloudLeft;
	
	public GameObject mBigCloudRight;
	
	private Transform mTrans_CloudLeft;
	
	private Transform mTrans_CloudRight;
	
	private UISprite mSprite_CloudLeft;
	
	private UISprite mSprite_CloudRight;
	
	public Vector2 _mapSize;
	
	private Transform _mCloudLeftTrans;
	
	private Transform _mCloudRightTrans;
	
	private void Awake()
	{
		base.Awake();
	}
	
	public void BtnCallback_Statue(GameObject obj)
	{
		UnityEngine.Debug.Log("!!!statue");
	}
	
	public override void Init()
	{
		base.Init();
	}

	private void Start()
	{
		Init();
		MapInit();
	}
	
	public void MapInit()
	{
		// Restarting the timer makes Update ignore input for the next 0.5 s.
		this.mDelayForUpdateCont = 0f;
		this.mDragMoveColliderBox.gameObject.SetActive(false);
		KDelayEventExecutor.sDelayExecute(new CommCallback(this.DelayProcInit), 0.3f);
	}
	
	private void DelayProcInit()
	{
	}
	
	public override Vector2 GetSize()
	{
		Vector2 sc_size;
		sc_size = new Vector2(_mapSize.x,_mapSize.y);
		
		return sc_size;
	}
	
	int _shakeCntTemp;
	public void SetShake(int limitCount, int type)
	{
		// A shake restarts only if it is at least as long as the one running. When no shake is
		// running _shakeMaxCnt is 0, so any request starts one. The type below is replaced even
		// when the count is not.
		if (limitCount >= this._shakeMaxCnt)
		{
			this._shakeCnt = 0;
			_shakeCntTemp = 0;
			this._shakeMaxCnt = limitCount;
			this.shakePrevPos = base.transform.localPosition;
		}
		this._shakeType = type;
	}
	
	public void SetShake(int limitCount)
	{
		this.SetShake(limitCount, 0);
	}
	
	public void UpdateFrame()
	{
		this.UpdateShake();
		// Rebuilds the rest position as the current position minus the applied shake offset, so
		// movement from scrolling is kept. Example: rest (100, 50) with offset (0, -4) sits at
		// (100, 46), and subtracting gives (100, 50) again.
		this.shakePrevPos = base.transform.localPosition;
		this.shakePrevPos.x = this.shakePrevPos.x - this._shakeScreenX;
		this.shakePrevPos.y = this.shakePrevPos.y - this._shakeScreenY;
	}
	
	private void UpdateShake()
	{
		if (this._shakeCnt >= 0)
		{
			_shakeCntTemp ++;
			// Steps only on every second call. With limitCount 8 the shake lasts 16 calls.
			if (_shakeCntTemp % 2 == 0)
			{
				// Cycles through the four pairs. For type 0, step 0 reads columns 0 and 1 and
				// moves by (0, -4).
				int num = this._shakeCnt % 4;
				this._shakeScreenX = (float)KMainSceneMap.sf_arr_iShakeSeq[this._shakeType, num * 2];
				this._shakeScreenY = (float)KMainSceneMap.sf_arr_iShakeSeq[this._shakeType, num * 2 + 1];
				Vector3 localPosition = new Vector3(this.shakePrevPos.x, this.shakePrevPos.y, this.shakePrevPos.z);
				localPosition.x += this._shakeScreenX;
				localPosition.y += this._shakeScreenY;
				base.transform.localPosition = localPosition;
    			this._shakeCnt++;
				if (this._shakeCnt >= this._shakeMaxCnt)
				{
					// Finishing clears all shake state and puts the map back at its rest position.
					this._shakeCnt = -1;
					this._shakeType = -1;
					this._shakeMaxCnt = 0;
					this._shakeScreenX = 0f;
					this._shakeScreenY = 0f;
					base.transform.localPosition = this.shakePrevPos;
				}
			}
		}
	}
	
	public Camera cam;
	
	private float mDelayForUpdateCont;
	
	private void Update()
	{
		this.mDelayForUpdateCont += Time.deltaTime;
		if (mDelayForUpdateCont < 0.5f)
		{
			return;
		}
		try
		{
			if(UICamera.mainCamera == null)
			{
				return;
			}
			Ray ray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			// A hit here cancels any glide and restarts the drag from the cursor, so the map stays
			// still while the pointer is over a collider.
			if (Physics.Raycast(ray, out raycastHit, 6.5f))
			{
				this._smoothMoveCam = false;
				this._smoothMoveCamCnt = 0;
				this._dragCamStartPos = Input.mousePosition;
				_smoothMoveCamStartPos = _dragCamStartPos;
				return;
			}
		}
		catch(Exception e)
		{
			// An exception is only logged and does not block the scroll update below.
			UnityEngine.Debug.Log("ray exception e:" + e);
		}
		this.UpdateSmoothMoveCamera();
	}
	
    private void UpdateDistantView(Vector2 movedOff)
    {

    }
	
	private void UpdateSmoothMoveCamera()
	{
		if (this._smoothMoveCam)
		{
			this._smoothMoveCamDeltaX = (float) ((double) this._smoothMoveCamDeltaX * 0.9);
			this._smoothMoveCamDeltaY = (float) ((double) this._smoothMoveCamDeltaY * 0.9);
			Vector2 vector2 = this.scroll((float)this._smoothMoveCamDeltaX, (float)this._smoothMoveCamDeltaY);
			this.UpdateDistantView(vector2);
			// Only the X step ends the glide. Example: a release 200 px right gives 40, which
			// drops to 1 or less after about 36 frames.
			if ((double) Mathf.Abs(this._smoothMoveCamDeltaX) <= 1.0 || this.AtHorizontalBorder())
			{
				this._smoothMoveCam = false;
			}
		}
		if (Input.GetMouseButtonDown(0))
		{
			this._smoothMoveCam = false;
			this._smoothMoveCamCnt = 0;
			this._dragCamStartPos = Input.mousePosition;
			_smoothMoveCamStartPos = _dragCamStartPos;
			return;
		}
		else 
			if (Input.GetMouseButton(0))
		{
			mDragMoveColliderBox.gameObject.SetActive(true);
			// Delta since the previous frame, not since the press, so the map follows the cursor
			// one step at a time.
			float dragCamDeltaX = (Input.mousePosition.x - this._dragCamStartPos.x);
			float dragCamDeltaY = (Input.mousePosition.y - this._dragCamStartPos.y);
			Vector2 movedOff = this.scroll(dragCamDeltaX, dragCamDeltaY);
			this.UpdateDistantView(movedOff);
			this._smoothMoveCamCnt++;
			this._dragCamStartPos = Input.mousePosition;
			if (dragCamDeltaX != 0f || dragCamDeltaY != 0f)
			{
				this._inMoveCamMode = true;
				return;
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			mDragMoveColliderBox.gameObject.SetActive(false);
			// The threshold in frames depends on frame time. At 60 fps it is about 15 frames, so
			// holds shorter than 0.25 s glide.
			if ((float)this._smoothMoveCamCnt < 0.25f / Time.deltaTime)
			{
				this._smoothMoveCam = true;
				// Uses the whole press-to-release displacement, unlike the per-frame drag deltas.
				float num = (Input.mousePosition.x - this._smoothMoveCamStartPos.x) / 5f;
				float num2 = (Input.mousePosition.y - this._smoothMoveCamStartPos.y) / 5f;
				this._smoothMoveCamDeltaX = (float)num;
				this._smoothMoveCamDeltaY = (float)num2;
			}
		}
	}
}
