// Stands in for NGUI 2.x UICamera: the UI camera's input switches, the mouse as a touch (press, drag, release, click on the collider under it) and the event dispatch (Notify).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
	}

	static List<UICamera> sList = new List<UICamera>();
	static Camera sCurrentCamera;

	public static MouseOrTouch currentTouch = new MouseOrTouch();

	public bool useMouse = true;
	public bool useTouch = true;

	[System.NonSerialized] Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			if (mCam == null)
			{
				// the scene's UI camera: orthographic, one unit a pixel (as NGUI's UIRoot scales the UI)
				mCam = gameObject.AddComponent<Camera>();
				mCam.orthographic = true;
				mCam.orthographicSize = Screen.height * 0.5f;
			}
			return mCam;
		}
	}

	// The camera of the event being handled, else the first UI camera.
	public static Camera currentCamera
	{
		get { return sCurrentCamera != null ? sCurrentCamera : mainCamera; }
		set { sCurrentCamera = value; }
	}

	public static Camera mainCamera
	{
		get { Prune(); return sList.Count > 0 ? sList[0].cachedCamera : null; }
	}

	static void Prune ()
	{
		sList.RemoveAll(delegate (UICamera c) { return c == null; });
	}

	void Awake ()
	{
		mCam = cachedCamera;
	}

	void OnEnable ()
	{
		if (!sList.Contains(this)) sList.Add(this);
	}

	void OnDisable ()
	{
		sList.Remove(this);
	}

	[System.NonSerialized] bool mDragged;

	// The mouse as a touch (first UI camera only): press on the collider under it, drag while held, release, and a click when it did not move.
	void Update ()
	{
		if (!useMouse || mainCamera != cachedCamera) return;
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			currentTouch.pos = pos;
			currentTouch.pressed = HoveredObject(pos);
			mDragged = false;
			Notify(currentTouch.pressed, "OnPress", true);
		}
		else if (Input.GetMouseButton(0) && currentTouch.pressed != null && pos != currentTouch.pos)
		{
			Vector2 delta = pos - currentTouch.pos;
			currentTouch.pos = pos;
			mDragged = true;
			Notify(currentTouch.pressed, "OnDrag", delta);
		}
		if (Input.GetMouseButtonUp(0) && currentTouch.pressed != null)
		{
			GameObject pressed = currentTouch.pressed;
			currentTouch.pos = pos;
			Notify(pressed, "OnPress", false);
			if (!mDragged && HoveredObject(pos) == pressed) Notify(pressed, "OnClick", null);
			currentTouch.pressed = null;
		}
	}

	GameObject HoveredObject (Vector2 pos)
	{
		RaycastHit hit;
		return Physics.Raycast(cachedCamera.ScreenPointToRay(pos), out hit) ? hit.collider.gameObject : null;
	}

	// The UI camera on that layer; the first one when none is (the stand-in has no culling masks).
	public static UICamera FindCameraForLayer (int layer)
	{
		Prune();
		for (int i = 0; i < sList.Count; ++i)
			if (sList[i].gameObject.layer == layer) return sList[i];
		return sList.Count > 0 ? sList[0] : null;
	}

	// Whether a touch can reach go: active, its collider and button enabled, and a UI camera taking input.
	public static bool IsReachable (GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		UIButton btn = go.GetComponent<UIButton>();
		if (btn != null && !btn.isEnabled) return false;

		// The cameras on go's layer decide (all of them when none is on it): blocked when none takes input.
		Prune();
		bool onLayer = sList.Exists(delegate (UICamera c) { return c.gameObject.layer == go.layer; });
		bool any = false, open = false;
		for (int i = 0; i < sList.Count; ++i)
		{
			if (onLayer && sList[i].gameObject.layer != go.layer) continue;
			any = true;
			if (sList[i].useMouse || sList[i].useTouch) open = true;
		}
		return !any || open;
	}

	// Sends funcName to go's scripts, as a touch on it would; ignored when go cannot be reached.
	public static void Notify (GameObject go, string funcName, object obj)
	{
		if (!IsReachable(go)) return;
		UICamera cam = FindCameraForLayer(go.layer);
		sCurrentCamera = (cam != null) ? cam.cachedCamera : null;
		currentTouch.current = go;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// A tap: press, release, click.
	public static void Click (GameObject go)
	{
		if (!IsReachable(go)) return;
		currentTouch.pressed = go;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		currentTouch.pressed = null;
	}
}
