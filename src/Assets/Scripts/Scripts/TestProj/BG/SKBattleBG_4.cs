/*
 * Loops two clouds toward x -455 and 1416, and fades the moon's alpha between 1 and 0.5 in
 * two-second ping-pong through UpdateColor.
 */
using UnityEngine;

public class SKBattleBG_4 : MonoBehaviour {
    public GameObject cloud_0;
    public GameObject cloud_1;

    public tk2dSprite moon;

    void Start() {
        SKBattleBGUtils.CloudMove(cloud_0, -455, 80);
        SKBattleBGUtils.CloudMove(cloud_1, 1416, 60);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.0f, "to", 0.5f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong, "time", 2.0f, "onupdate", "UpdateColor"));
    }
    /// <summary>
    /// The value tween calls this by name. It does nothing while moon is unset.
    /// </summary>
    public void UpdateColor(float val) {
        if (moon == null) {
            return;
        }
        moon.color = new Color(1f, 1f, 1f, val);
    }
}
