/*
 * Holds one shared instance of each of five caches in static fields. ClearAllCache builds a fresh
 * instance of each, so references copied elsewhere keep pointing at the old objects.
 */
using UnityEngine;

public class Summer_Cache {

	public static CharInventoryData inventoryData = new CharInventoryData ();
	public static SkillCache skillCache = new SkillCache();
	public static ArenaCache arenaCache = new ArenaCache();
	public static PetCache petCache = new PetCache();
	public static ForgeCountCache forgeCountCache = new ForgeCountCache();

	public static void ClearAllCache(){
		inventoryData 		= new CharInventoryData ();
		skillCache 			= new SkillCache();
		arenaCache 			= new ArenaCache();
		petCache 			= new PetCache();
		forgeCountCache 	= new ForgeCountCache();
	}
}
