/*
 * Loops one cloud toward x 587 over 10 seconds and another toward x -761 over 30 seconds. It also
 * pulses two lights down to 0.3 scale and back each second.
 */
using UnityEngine;

public class SKBattleBG_3 : MonoBehaviour {
    public GameObject cloud_0;
    public GameObject cloud_1;

    public GameObject light_0;
    public GameObject light_1;

    void Start() {
        SKBattleBGUtils.CloudMove(cloud_0, 587, 10);
        SKBattleBGUtils.CloudMove(cloud_1, -761, 30);
        iTween.ScaleTo(light_0, iTween.Hash("scale", new Vector3(0.3f, 0.3f, 1), "easetype", iTween.EaseType.easeOutSine, "looptype", iTween.LoopType.pingPong, "time", 1.0f));
        iTween.ScaleTo(light_1, iTween.Hash("scale", new Vector3(0.3f, 0.3f, 1), "easetype", iTween.EaseType.easeOutSine, "looptype", iTween.LoopType.pingPong, "time", 1.0f));
    }
}
