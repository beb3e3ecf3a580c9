/*
 * Holds one hero's display model and optional weapon, from loading prefabs to destroying the
 * instances. A constructor fixes the hero, weapon and anim name, LoadRes loads the prefabs, and
 * Instance clones the model inactive and attaches the weapon to the model's weapon bone. weapon_id
 * -1 means no weapon; LoadAndSwapWeapon and RemoveWeapon change it afterwards, and Release
 * destroys everything.
 */
using UnityEngine;

// The loaded model of a hero (SmoothMoves prefab Prefabs/SM_Hero/<anim>) and its weapon.
public class SKHeroObjData
{
	public int hero_id;
	public int weapon_id;
	public int weapon_type;
	public string anim;
	public bool isLight;

	public Object animRes;
	public GameObject animGObj;
	public Transform transform;
	public SmoothMoves.BoneAnimation boneAnim;

	public Object weaponRes;
	public GameObject weaponGObj;

	public SKHeroObjData(int hero_id, int weapon_id, bool isLight)
	{
		this.hero_id = hero_id;
		this.weapon_id = weapon_id;
		this.isLight = isLight;
		LitJson.JsonData jsonHero = KGameData.sJSData_HeroData[hero_id];
		weapon_type = jsonHero["weapon_type"].toInt();
		anim = jsonHero["anim"].toString();
	}

	public SKHeroObjData(SKHeroData heroData, bool isLight)
	{
		hero_id = heroData.hero_id;
		weapon_id = heroData.weapon_id;
		weapon_type = heroData.weapon_type;
		this.isLight = isLight;
		anim = heroData.anim;
		// A missing anim in the passed data falls back to the anim in the hero table.
		if (string.IsNullOrEmpty(anim))
		{
			anim = KGameData.sJSData_HeroData[hero_id]["anim"].toString();
		}
	}

	public void LoadRes()
	{
		animRes = Resources.Load("Prefabs/SM_Hero/" + anim);
		// With weapon_id -1 no weapon prefab is loaded, so InstanceWeapon later does nothing.
		if (weapon_id != -1)
		{
			weaponRes = Resources.Load(sGetWeaponPath(weapon_id));
		}
	}

	public void Instance()
	{
		// Needs LoadRes first; the clone starts inactive for the caller to activate.
		animGObj = (GameObject)Object.Instantiate(animRes);
		animGObj.SetActive(false);

		transform = animGObj.transform;
		boneAnim = animGObj.GetComponentInChildren<SmoothMoves.BoneAnimation>();
		if (boneAnim == null)
		{
			// Adds a BoneAnimation when the prefab has none, so later bone lookups have a
			// component to use.
			boneAnim = animGObj.AddComponent<SmoothMoves.BoneAnimation>();
		}
		InstanceWeapon();
	}

	void InstanceWeapon()
	{
		if (weaponRes == null)
		{
			return;
		}
		weaponGObj = (GameObject)Object.Instantiate(weaponRes);
		Transform bone = boneAnim.GetBoneTransform("weapon");
		weaponGObj.transform.parent = bone;
		weaponGObj.transform.localPosition = Vector3.zero;
		weaponGObj.transform.localScale = Vector3.one;
		// The weapon takes the model root's layer so both are drawn together.
		weaponGObj.layer = animGObj.layer;
		weaponGObj.SetActive(true);
	}

	public void LoadAndSwapWeapon(int weapon_id)
	{
		// RemoveWeapon resets weapon_id to -1, so the new id is assigned after it.
		RemoveWeapon();
		this.weapon_id = weapon_id;
		weaponRes = Resources.Load(sGetWeaponPath(weapon_id));
		// If the model isn't instantiated yet, only the prefab is loaded; a later Instance
		// attaches it.
		if (animGObj != null)
		{
			InstanceWeapon();
		}
	}

	public void RemoveWeapon()
	{
		if (weaponGObj != null)
		{
			GameObject.Destroy(weaponGObj);
			weaponGObj = null;
		}
		weaponRes = null;
		weapon_id = -1;
	}

	public void Release()
	{
		RemoveWeapon();
		boneAnim = null;
		transform = null;
		if (animGObj != null)
		{
			GameObject.Destroy(animGObj);
			animGObj = null;
		}
		animRes = null;
	}

	public static string sGetWeaponPath(int weapon_id)
	{
		return "Prefabs/SM_Weapon/SM_Weapon_" + weapon_id;
	}
}
