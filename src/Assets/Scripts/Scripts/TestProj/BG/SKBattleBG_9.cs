/*
 * Swings the sun light endlessly between x 520 and its placed position, and fades the sun sprite's
 * alpha between 1 and 0.5 through UpdateColor.
 */
using UnityEngine;

public class SKBattleBG_9 : MonoBehaviour {
    public tk2dSprite sun;
    public GameObject sunLight;

    void Start() {
        iTween.MoveFrom(sunLight, iTween.Hash("x", 520.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "time", 2.0f));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.0f, "to", 0.5f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong, "time", 2.0f, "onupdate", "UpdateColor"));
    }

    /// <summary>
    /// The value tween calls this by name. It does nothing while sun is unset.
    /// </summary>
    public void UpdateColor(float val) {
        if (sun == null) {
            return;
        }
        sun.color = new Color(1f, 1f, 1f, val);
    }
}
