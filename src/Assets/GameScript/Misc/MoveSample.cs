/*
 * On start, loops the object back and forth along x by two units with eased ping-pong motion.
 */
using UnityEngine;

public class MoveSample : MonoBehaviour {
	
	void Start () {
		iTween.MoveBy(gameObject,iTween.Hash("x",2,"easeType","easeInOutExpo","loopType","pingPong","delay",.1));
	}
}
