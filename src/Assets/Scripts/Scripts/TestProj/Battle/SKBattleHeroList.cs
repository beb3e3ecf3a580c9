/*
 * An empty class with no fields, whose constructor does nothing.
 */
using UnityEngine;

public class SKBattleHeroList {

	public SKBattleHeroList() {

	}
}
