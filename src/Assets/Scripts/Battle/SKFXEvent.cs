using UnityEngine;

// A trigger point of an effect: the object's name is the tag sent to the SKFXTriggerDelegate.
public class SKFXEvent : MonoBehaviour {

  public float mTime = -1f; // seconds after the effect starts; below 0: when it ends

  public new string tag {
    get { return name; }
  }
}
