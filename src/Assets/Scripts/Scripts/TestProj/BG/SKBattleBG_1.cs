/*
 * Loops two clouds toward x -320 and 1220 while pulsing their scale.
 */
using UnityEngine;

public class SKBattleBG_1 : MonoBehaviour {
    public GameObject cloud_0;
    public GameObject cloud_1;

    void Start() {
        SKBattleBGUtils.CloudMoveScale(cloud_0, -320, 80);
        SKBattleBGUtils.CloudMoveScale(cloud_1, 1220, 60);
    }
}
