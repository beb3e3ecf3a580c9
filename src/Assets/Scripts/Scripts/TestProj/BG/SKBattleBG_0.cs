/*
 * Endlessly swings the light between x 520 and its placed position, over two seconds.
 */
using UnityEngine;

public class SKBattleBG_0 : MonoBehaviour {
    public GameObject sunLight;

    void Start() {
        iTween.MoveFrom(sunLight, iTween.Hash("x", 520.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "time", 2.0f));
    }
}
