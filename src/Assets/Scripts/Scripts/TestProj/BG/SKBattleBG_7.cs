/*
 * Loops a cloud toward x -455 over 80 seconds, and fades a light's alpha fully out and back every
 * second through UpdateColor.
 */
using UnityEngine;

public class SKBattleBG_7 : MonoBehaviour {
    public GameObject cloud_0;
    public tk2dSprite light_0;

    void Start() {
        SKBattleBGUtils.CloudMove(cloud_0, -455, 80);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong, "time", 1.0f, "onupdate", "UpdateColor"));
    }

    /// <summary>
    /// The value tween calls this by name and passes alpha from 1 down to 0.
    /// </summary>
    public void UpdateColor(float val) {
        if (light_0 == null) {
            return;
        }
        light_0.color = new Color(1f, 1f, 1f, val);
    }
}
