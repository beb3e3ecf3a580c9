/*
 * Fades two light sprites' alpha between 1 and 0.5 in half-second ping-pong. The value tween calls
 * UpdateColor by its name string, so renaming that method stops the fade.
 */
using UnityEngine;

public class SKBattleBG_10 : MonoBehaviour {
    public tk2dSprite light_0;
    public tk2dSprite light_1;

    void Start() {
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.0f, "to", 0.5f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong, "time", 0.5f, "onupdate", "UpdateColor"));
    }

    public void UpdateColor(float val) {
        // Either sprite may be unset. Each set sprite gets white with alpha val.
        if (light_0 == null && light_1 == null) {
            return;
        }
        Color color = new Color(1f, 1f, 1f, val);
        if (light_0 != null) {
            light_0.color = color;
        }
        if (light_1 != null) {
            light_1.color = color;
        }
    }
}
