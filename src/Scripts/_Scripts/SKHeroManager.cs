/*
 * Pools hero GameObjects per type: each of three types has two slots, and GetSMHero hands out the
 * first empty or inactive slot, instantiating on demand. Instances survive scene loads and start
 * hidden. ResetAll returns them to the pool without destroying them, while ReleaseAll destroys
 * them and clears the slots.
 */
using UnityEngine;

public class SMHero
{
	public bool 		isActive = false;
	public int 			type;
	public GameObject 	obj;

	public SMHero(int type)
	{
		this.type = type;
		obj = SKHeroManager.LoadAndInst(type);
		GameObject.DontDestroyOnLoad(obj);
		obj.SetActive(false);
	}

	public void Release()
	{
		isActive = false;
		try{
			if (obj != null){
				GameObject.Destroy(obj);
				obj = null;
			}
		}catch{//判断obj是否已经被销毁
			
		}
	}

	public void Reset()
	{
		// The object is hidden and its layer reset only when a BoneAnimation child exists; the
		// parent is detached either way.
		SmoothMoves.BoneAnimation boneAnim = obj.GetComponentInChildren<SmoothMoves.BoneAnimation>();
		if (boneAnim != null)
		{
			boneAnim.RemoveAllUserTriggerDelegate();
			boneAnim.RestoreOriginalMaterials();
			boneAnim.RestoreTextures();
			obj.SetActive(false);
			obj.layer = 0;
		}
		obj.transform.parent = null;
		isActive = false;
	}

	public void SetActive(bool active)
	{
		isActive = active;
	}

	public GameObject GetObj()
	{
		// Shows the object each time it is fetched, since pooled instances are kept inactive.
		obj.SetActive(true);
		return obj;
	}

}

public class SKHeroManager {

	public const int TYPE_DEF 	= 0;
	public const int TYPE_FAT 	= 1;
	public const int TYPE_GIRL 	= 2;
	public const int TYPE_COUNT = 3;
	public const int ANIM_COUNT = 2;

	public static SMHero[][] heroList;

	public static void Init()
	{
		if (heroList == null)
		{
			heroList = new SMHero[TYPE_COUNT][];
			for (int i = 0; i <  TYPE_COUNT; ++i)
			{
				heroList[i] = new SMHero[ANIM_COUNT];
			}
		}
	}

	public static void LoadAndInitOnce(int type)
	{
		Init();
		// Fills only the first empty slot, so calling it twice preloads both slots of a type.
		for (int i = 0 ;i < heroList[type].Length; ++i)
		{
			if (heroList[type][i] == null)
			{
				heroList[type][i] = new SMHero(type);
				break;
			}
		}
	}

	public static SMHero GetSMHero(int type)
	{
		Init();
		// Returns null when both slots of the type are active; a type index outside 0 to 2 throws.
		for (int i = 0 ;i < heroList[type].Length; ++i)
		{
			if(heroList[type][i] == null)
			{
				heroList[type][i] = new SMHero(type);
				heroList[type][i].SetActive(true);
				return heroList[type][i];
			}else if (!heroList[type][i].isActive)
			{
				heroList[type][i].SetActive(true);
				return heroList[type][i];
			}
		}	
		return null;
	}

	public static void ResetAll()
	{
		// Needs Init to have run first, since heroList itself is not null-checked.
		for (int i = 0;i < TYPE_COUNT; ++i)
		{
			if (heroList[i] != null)//为null时，表示此英雄类型没有装载过，无需释放
			{
				for (int j = 0 ;j < ANIM_COUNT; ++j)
				{
					if(heroList[i][j] != null)
					{
						heroList[i][j].Reset();
					}
				}	
			}			
		}
	}

	public static void ReleaseAll()
	{
		for (int i = 0;i < TYPE_COUNT; ++i)
		{
			if (heroList[i] != null)//为null时，表示此英雄类型没有装载过，无需释放
			{
				for (int j = 0 ;j < ANIM_COUNT; ++j)
				{
					if(heroList[i][j] != null)
					{
						heroList[i][j].Release();
						heroList[i][j] = null;
					}
				}	
			}			
		}
	}

	public static GameObject LoadAndInst(int type)
	{
		string 		path 	= "Prefabs/SM_Hero/SM_Hero_Base";
		GameObject newHeroObj = (GameObject)GameObject.Instantiate(Resources.Load(path));

		return newHeroObj;
	}
}
