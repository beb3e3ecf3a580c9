/*
 * Base component with StartAction, StopAction and Release hooks that do nothing until a subclass
 * overrides them.
 */
using UnityEngine;

public class SKAction : MonoBehaviour {

    public virtual void StartAction() { 
    }
    public virtual void StopAction(){
    }
    public virtual void Release() { 
    }
}
