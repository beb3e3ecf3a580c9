using UnityEngine;

/// <summary>
/// Sprite base component with no behaviour of its own.
/// </summary>
public class KSpriteBase : MonoBehaviour
{
    public KSpriteBase()
    {
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
