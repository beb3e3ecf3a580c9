/*
 * Starts endless iTween loops on background objects. One helper moves an object linearly to a
 * target x over a given time and repeats, and the other also pulses its scale.
 */
using UnityEngine;

public class SKBattleBGUtils {
    public const float BG_RIGHT_POS_X = 1120.0f;
    public const float BG_LEFT_POS_X = -160.0f;

    public static void CloudMoveScale(GameObject gobj, float x, float time) {
        CloudMove(gobj, x, time);
        // Scales the object to 0.9 and back every two seconds, on its own timer separate from the
        // move.
        iTween.ScaleTo(gobj, iTween.Hash("scale", new Vector3(0.9f, 0.9f, 1), "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "time", 2.0f));
    }
    public static void CloudMove(GameObject gobj, float x, float time) {
        // With loop type loop, each pass restarts from the starting position once x is reached.
        iTween.MoveTo(gobj, iTween.Hash("x", x, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop, "time", time));
    }
}
