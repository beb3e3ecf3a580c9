/*
 * Holds inspector references to a stretch object and drag collider; Awake does nothing.
 */
using UnityEngine;

public class KStretchClippingPanel : MonoBehaviour 
{

	public GameObject mStretchObj;
	private UIPanel _panel;

	public BoxCollider mDraggedColliderBox; //N Grid

	void Awake () 
	{
	}
}
