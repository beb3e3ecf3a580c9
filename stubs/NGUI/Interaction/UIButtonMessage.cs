// Stands in for NGUI 2.x UIButtonMessage: sends a function name to a target when its object is clicked (or pressed ...).
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	// The receiver; its own object when none is given.
	[System.NonSerialized] public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnDoubleClick ()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}

	void OnPress (bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnHover (bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void Send ()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject go = (target != null) ? target : gameObject;
		if (includeChildren)
		{
			Transform[] all = go.GetComponentsInChildren<Transform>();
			for (int i = 0; i < all.Length; ++i)
				all[i].gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
