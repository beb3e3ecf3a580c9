using UnityEngine;

// The finger pressing on the battle screen (SKBattleScreenAction.fingerDown); the scene animates it.
public class SKFingerDown : MonoBehaviour {
}
