/*
 * Holds inspector references to one mission entry's backgrounds, reward button, boss, hero and
 * current-mission objects; Start does nothing.
 */
using UnityEngine;

public class MissionSpriteBase : MonoBehaviour {

	public GameObject BG;
	public GameObject BG2;
	public GameObject RewardButton;
	public GameObject BossSymbol;
	public GameObject Hero;
	public GameObject HeroName;
	public GameObject NowMission;
	
	void Start () {
		
	}
}
