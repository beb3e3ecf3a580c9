/*
 * Endlessly swings two lights between x 446 and x 506 respectively and their placed positions,
 * each over two seconds.
 */
using UnityEngine;

public class SKBattleBG_2 : MonoBehaviour {
    public GameObject sunLight_0;
    public GameObject sunLight_1;

    void Start() {
        iTween.MoveFrom(sunLight_0, iTween.Hash("x", 446.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "time", 2.0f));
        iTween.MoveFrom(sunLight_1, iTween.Hash("x", 506.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "time", 2.0f));
    }
}
