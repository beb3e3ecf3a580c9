/*
 * Drives a pet's on-screen model in battle. SKPetObjBase loads and instantiates the pet prefab
 * through SKPetObjData, attaches an optional shadow, and keeps a default position, scale, parent
 * and layer to restore. SKPetObj adds facing, animation selection, and timed run and jump moves.
 * RunTo or JumpTo sets a target, a speed vector and a duration; UpdateFrame, called each frame,
 * moves the transform until the duration is spent, then snaps to the target and returns to idle.
 */
using UnityEngine;

public class SKPetObj : SKPetObjBase{
	public const int DIRECTION_RIGHT = 1;
	public const int DIRECTION_LEFT = -1;
	public const int STATE_IDLE = 0;
	public const int STATE_RUN = 1;
	public const int STATE_JUMP = 2;
	
	/// <summary>
	/// defaultDirection is 1 for right and -1 for left. localDirection tracks the facing currently
	/// applied to the scale.
	/// </summary>
	public int defaultDirection;
	public int localDirection;
	public int actionId;
	public string curAnim;
	public int lastAnimId;
	
	public Vector3 startPos;
	public Vector3 destPos;
	public Vector3 moveDirection;
	public float runSpeed = 1000;
	public float jumpSpeed = 1500;
	
	public float curTime;
	public float finishTime;
	
	public int state;
	public int lastState;

	public bool isIdle;

	/// <summary>
	/// The base constructor has already loaded the model, so the idle clip and full visibility can
	/// be applied at once.
	/// </summary>
	public SKPetObj (MonoBehaviour mono, int pet_id, bool withShadow) : base(mono, pet_id, withShadow){
		PlayIdle();
		Reset();
	}
	
	public override void Release () {
		base.Release();
	}
	
	public void InitPosition(Vector3 pos, Vector3 scale, int direct){
		defaultDirection = direct;
		defaultPosition = pos;
		defaultScale = scale;
		// A left-facing default (-1) mirrors the model by negating the x scale.
		defaultScale.x *= direct;
		
		ResetTransform();
	}
	
	public void Reset(){
		SetShow(true,true);
	}
	
	public void ResetTransform(){
		localDirection = defaultDirection;
		transform.localPosition = defaultPosition;
		transform.localScale = defaultScale;
	}
	
	/// <summary>
	/// The sign of the x scale is flipped only when the facing changes. A zero x component counts
	/// as facing right.
	/// </summary>
	public void FaceDirection(Vector3 direction){
		if(direction.x < 0){
			if(localDirection != DIRECTION_LEFT){
				localDirection = DIRECTION_LEFT;
				Vector3 scaleVec = transform.localScale;
				scaleVec.x *= -1;
				transform.localScale = scaleVec;
			}
		}else{
			if(localDirection != DIRECTION_RIGHT){
				localDirection = DIRECTION_RIGHT;
				Vector3 scaleVec = transform.localScale;
				scaleVec.x *= -1;
				transform.localScale = scaleVec;
			}
		}
	}
	
	/// <summary>
	/// The model is hidden with a fully transparent mesh color rather than by deactivating it.
	/// </summary>
	public void SetShow(bool isShow, bool showShadow){
		if(isShow){
			boneAnim.SetMeshColor(new Color(1,1,1,1));
		}else{
			boneAnim.SetMeshColor(new Color(0,0,0,0));
		}
		
		if(shadowGObj != null){
			shadowGObj.SetActive(showShadow);
		}
	}
	
	public void SetState(int state){
		this.state = state;
	}
	
	public void Play(Pet_Anim anim){
		isIdle = false;
		string action = "stand";
		// Run and jump reuse the "stand" clip; only skill and attack have their own clips. Idle
		// and stand mark the pet as idle.
		switch(anim){
		case Pet_Anim.IDLE:
			isIdle = true;
			break;
		case Pet_Anim.STAND:
			isIdle = true;
			break;
			
		case Pet_Anim.RUN:
			action = "stand";
			break;
		case Pet_Anim.SKILL:
			action = "skill";
			break;
		case Pet_Anim.ATTACK:
			action = "attack";
			break;
		case Pet_Anim.JUMP:
			action = "stand";
			break;
		}
		Play(action);
	}
	
	public void PlayIdle(){
		Play(Pet_Anim.IDLE);
		SetState(STATE_IDLE);
	}
	
	public bool IsIdle(){
		return isIdle;
	}
	
	public void Play(string anim){
		curAnim = anim;
		boneAnim.Play(anim);
	}
	
	public void PlayQueued(string anim){
		boneAnim.PlayQueued(anim);
	}
	
	public bool IsPlaying(){
		return boneAnim.isPlaying;
	}

	public void SetActionTime(float time){
		curTime = 0;
		finishTime = time;
	}

	/// <summary>
	/// With finishTime 0 the action counts as finished at once.
	/// </summary>
	public bool IsActionFinish(){
		if(curTime >= finishTime){
			return true;
		}else{
			return false;
		}
	}

	public void RunBack(){
		RunTo(defaultPosition);
	}

	public void RunTo(Vector3 pos){
		destPos = pos;
		Vector3 direction = pos - transform.localPosition;
		moveDirection = direction.normalized * runSpeed;
		// Duration is distance over speed; for example, 500 units at 1000 gives 0.5 s.
		float time = direction.magnitude / runSpeed;
		SetActionTime(time);
		FaceDirection(direction);
		Play(Pet_Anim.RUN);
		SetState(STATE_RUN);
	}

	public void JumpTo(Vector3 pos){
		destPos = pos;
		Vector3 direction = pos - transform.localPosition;
		moveDirection = direction.normalized * jumpSpeed;
		// Jumps rise at a quarter of the jump speed (375 units per second). UpdateFrame reverses
		// this to -375 after half the duration, so the vertical offsets roughly cancel. The final
		// snap to destPos absorbs any frame-time mismatch.
		moveDirection.y = jumpSpeed/4;
		float time = direction.magnitude / jumpSpeed;
		SetActionTime(time);
		Play(Pet_Anim.JUMP);
		SetState(STATE_JUMP);
	}

	public void JumpBack(){
		JumpTo(defaultPosition);
	}

	public void UpdateFrame(){
		// Time is advanced before the state check, so the frame that reaches finishTime takes the
		// snap branch instead of moving again.
		if(!IsActionFinish()){
			curTime += Time.deltaTime;
		}

		switch(state){
		case STATE_RUN:
			if(!IsActionFinish()){
				transform.localPosition += moveDirection * Time.deltaTime;
			}else{
				transform.localPosition = destPos;
				// Arriving at the home position also restores the default facing and scale.
				// PlayIdle then sets STATE_IDLE, so the snap runs only once.
				if(transform.localPosition == defaultPosition){
					ResetTransform();
				}
				PlayIdle();
			}
			break;
		case STATE_JUMP:
			if(!IsActionFinish()){
				if(curTime >= finishTime/2){
					moveDirection.y = -jumpSpeed/4;
				}
				transform.localPosition += moveDirection * Time.deltaTime;
			}else{
				transform.localPosition = destPos;
				if(transform.localPosition == defaultPosition){
					ResetTransform();
				}
				PlayIdle();
			}
			break;
		}
	}
}

public class SKPetObjBase {
	public int pet_id;
	public int layerId;
	public Transform transform;
	public Transform parent;
	public Vector3 defaultPosition;
	public Vector3 defaultScale;
	public SmoothMoves.BoneAnimation boneAnim;
	public SKPetObjData baseData;
	private bool active;
	private bool isFinish;
	
	public Transform shadowTransform;
	public GameObject shadowGObj;
	public float depth = 1;
	public float mFXPosZ = -5;

	/// <summary>
	/// The shadow is created before LoadAndInit so that InitBase can attach it to the freshly
	/// loaded model.
	/// </summary>
	public SKPetObjBase(MonoBehaviour mono, int pet_id, bool withShadow){
		isFinish = false;
		active = true;
		baseData = new SKPetObjData(pet_id);

		if(withShadow){
			Object shadowRes = Resources.Load("FX/Shadow/SpriteShadow");
			shadowGObj = (GameObject)Object.Instantiate( shadowRes );
		}

		LoadAndInit();
	}

	/// <summary>
	/// Destroys the shadow and, through SKPetObjData, the model instance, and nulls the cached
	/// references.
	/// </summary>
	public virtual void Release () {
		if(shadowGObj != null){
			GameObject.Destroy(shadowGObj);
			shadowGObj = null;
		}
		parent = null;
		transform = null;
		boneAnim = null;
		if(baseData != null){
			baseData.Release();
			baseData = null;
		}
	}
	
	/// <summary>
	/// Loading is synchronous, so IsLoadFinish is already true when the constructor returns.
	/// </summary>
	public void LoadAndInit () {
		baseData.LoadRes();
		baseData.Instance();
		InitBase();
		isFinish = true;
	}
	
	public void InitBase () {
		boneAnim = baseData.boneAnim;
		transform = baseData.transform;
		
		// Applies the stored active flag and layer, which SetActive or SetLayer may later change.
		// At construction these are true and layer 0.
		baseData.animGObj.SetActive( active );
		baseData.animGObj.layer = layerId;
		
		ResetDefaultTransform();

		if(shadowGObj != null){
			SetShadow(shadowGObj);
			shadowGObj.SetActive(true);
		}
	}

	public void SetShadow(GameObject gobj){
		shadowGObj = gobj;
		shadowTransform = gobj.transform;
		shadowTransform.parent = transform;
		// The shadow sits at z = 5 under the pet, which is the negated mFXPosZ.
		shadowTransform.localPosition = new Vector3(0,0, -mFXPosZ);
		// Shadow size steps with pet id in groups of 12 (integer division), capped at index 2. Ids
		// 0–11 give 0.6, 12–23 give 0.8, and 24 and above give 1.0.
		int index = System.Math.Min(2,baseData.pet_id/12);
		float scale = 0.6f+0.2f*index;
		shadowTransform.localScale = new Vector3(scale,scale,scale);
	}

	public void SetActive (bool active) {
		this.active = active;
		if ((baseData != null) && (baseData.animGObj != null)){
			baseData.animGObj.SetActive( active );
		}
	}

	public bool IsLoadFinish(){
		return isFinish;
	}

	public void SetLayer(string layer){
		layerId = LayerMask.NameToLayer(layer);
		if ((baseData != null) && (baseData.animGObj != null)){
			baseData.animGObj.layer = layerId;
		}
		if(shadowGObj != null){
			shadowGObj.layer = layerId;
		}
	}

	/// <summary>
	/// If the model is not loaded yet, the parent is only stored and is applied later by
	/// ResetDefaultTransform.
	/// </summary>
	public void SetParent(Transform parent){
		this.parent = parent;
		if(transform != null){
			transform.parent = parent;
		}
	}
	
	public void SetTransform(Vector3 pos, Vector3 scale){
		defaultPosition = pos;
		defaultScale = scale;
		ResetDefaultTransform();
	}

	public void ResetDefaultTransform(){
		if(transform != null){
			// Parenting first makes the default position and scale local to that parent.
			if(parent != null){
				transform.parent = parent;
			}
			transform.localPosition = defaultPosition;
			transform.localScale = defaultScale;
		}
	}
	
}
