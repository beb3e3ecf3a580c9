/*
 * Wraps one hero's animated display object. It builds an SKHeroObjData from ids or hero data,
 * loads its resources and instantiates it, then wires up the bone animation, transform, optional
 * shadow and layer before playing idle. Parent, position, scale, layer and the active flag are
 * kept on this object, so they are reapplied whenever a hero swap rebuilds the data. Weapon swaps
 * keep the current data and only change its weapon. Play turns the weapon type and the requested
 * animation into a clip name.
 */
using UnityEngine;
using System;
using LitJson;
using SmoothMoves;

public class SKHeroObjBase
{
	public int layerId;

	public Transform transform;
	public Transform animTransform;
	public Transform parent;

	public BoneAnimation boneAnim;

	public bool isRelease;

	public Vector3 defaultPosition=Vector3.zero;
	public Vector3 defaultScale=Vector3.one;

	public SKHeroObjData baseData;

	/// <summary>
	/// Kept so that InitBase can apply it to the animation object of each newly built instance,
	/// including after a hero swap.
	/// </summary>
	bool active;
	bool isFinish;

	public UnityEngine.Object shadowObjRes;
	public GameObject shadowGObj;
	public Transform shadowTransform;

	public float depth=1f;

	/// <summary>
	/// The shadow is placed at local z = -mFXPosZ, so the default of -5 puts it at z 5 under the
	/// hero.
	/// </summary>
	public float mFXPosZ=-5f;

	public bool isLight = true;
    public bool withShadow = true;

	public SKHeroObjBase()
	{
		isFinish=false;
		active=true;
		isLight=true;
	}

	public SKHeroObjBase(MonoBehaviour mono,int hero_id,int weapon_id)
    : this(mono,hero_id,weapon_id,true,true)
	{
	}

    public SKHeroObjBase(MonoBehaviour mono,int hero_id,int weapon_id,bool withShadow,bool isLight)
	{
		isFinish=false;
		active=true;
		this.isLight=isLight;
        this.withShadow = withShadow;
		baseData=new SKHeroObjData(hero_id,weapon_id,isLight);
		// Load must run before Instance, because Instance uses the resources that Load fetched.
		LoadAndInit();
	}

	public SKHeroObjBase(SKHeroData heroData)
	{
		isFinish=false;
		active=true;
		isLight=false;
        this.withShadow = true;
		baseData=new SKHeroObjData(heroData,isLight);
		LoadAndInit();
	}

	public void LoadAndInit()
	{
		Load();
		Instance();
	}

	public  virtual void Load()
	{
		baseData.LoadRes();
        // Because of the null check, the shadow prefab is loaded once and reused when a swap
        // reruns Load.
        if(withShadow && shadowObjRes == null)
			ShadowLoad();
	}

	public virtual void Instance()
	{
		baseData.Instance();

		InitBase();

		isFinish=true;

		PlayIdle();
	}

	public void InitBase()
	{
		boneAnim=baseData.boneAnim;
		transform=baseData.transform;
		animTransform=boneAnim.transform;
		baseData.animGObj.SetActive(active);

		// Reapplies any parent, position and scale that were set before this instance existed.
		ResetDefaultTransform();

		ShadowInit();
		InitWeaponFX();
		// Reapplies the stored layerId, which is 0 if no layer was ever set.
		SetLayer(layerId);
	}

	public void ShadowLoad()
	{
		shadowObjRes=Resources.Load("FX/Shadow/SpriteShadow") as UnityEngine.Object;
	}

	public void ShadowInit()
	{
		if(shadowObjRes==null)
			return;

		shadowGObj=GameObject.Instantiate(shadowObjRes)as GameObject;
		shadowTransform=shadowGObj.transform;
		shadowTransform.parent=transform;
		shadowTransform.localPosition=new Vector3(0,0,-mFXPosZ);
		shadowTransform.localScale=Vector3.one;
	}

	public void ShadowRelease()
	{
		if(shadowObjRes==null)
			return;

		// Once this is cleared, ShadowInit creates no shadow until ShadowLoad runs again.
		shadowObjRes=null;
		GameObject.Destroy(shadowGObj);
		shadowGObj=null;
		shadowTransform=null;
	}

	public virtual void Release()
	{
		ShadowRelease();

		parent=null;
		transform=null;
		boneAnim=null;

		if(baseData!=null)
		{
			baseData.Release();
			baseData=null;
		}

		isRelease=true;
	}

	public void InitWeaponFX()
	{
	}
	
	public virtual void SetActive(bool active)
	{
		this.active=active;
		
		if(transform!=null)
		{
			transform.gameObject.SetActive(active);
		}
	}

	public bool IsLoadFinish()
	{
		return isFinish;
	}

	public void SetLayer(string layer)
	{
		// LayerMask.NameToLayer returns -1 for a layer name that does not exist.
		layerId=LayerMask.NameToLayer(layer);
		SetLayer(layerId);
	}

	public void SetLayer(int layer)
	{
		layerId=layer;

		// Before loading finishes, only layerId is stored; InitBase applies it later.
		if(baseData!=null&&baseData.animGObj!=null)
		{
            baseData.animGObj.layer = layerId;
            baseData.boneAnim.gameObject.layer = layerId;
		}

		if(shadowGObj!=null)
		{
			shadowGObj.layer=layerId;
		}
	}

	public void SetParent(Transform parent)
	{
		this.parent=parent;

		if(transform!=null)
		{
			transform.parent=parent;
		}
	}

	public void SetTransform(Vector3 pos,Vector3 scale)
	{
		defaultPosition=pos;
		defaultScale=scale;
		ResetDefaultTransform();
	}

	public void ResetDefaultTransform()
	{
		if(transform!=null)
		{
			if(parent!=null)
				transform.parent=parent;

			transform.localPosition=defaultPosition;
			transform.localScale=defaultScale;
		}
	}
	
	public void SwapHero(int hero_id)
	{
		// A hero_id of -1, or the current hero's id, leaves everything unchanged.
		if(baseData.hero_id==hero_id||hero_id==-1)
			return;

		// The current weapon carries over to the new hero.
		int last_weapon_id=baseData.weapon_id;

		baseData.Release();
		baseData=null;

		baseData=new SKHeroObjData(hero_id,last_weapon_id,isLight);
		isFinish=false;
		LoadAndInit();
	}

	public void SwapWeapon(int weapon_id)
	{
		if(baseData.weapon_id==weapon_id)
				return;

		// A weapon whose equip_kind differs from the hero's weapon_type is dropped. For example,
		// giving a kind 0 weapon to a hero with weapon_type 2 removes the weapon.
		if(weapon_id!=-1)
		{
			JsonData jd_info=KGameData.sJSData_EquipInfo[weapon_id];
			int equip_kind=jd_info["equip_kind"].toInt();

			if(equip_kind!=baseData.weapon_type)
			{
				weapon_id=-1;
			}
		}

		if(weapon_id==-1)
		{
			baseData.RemoveWeapon();
		}
		else
		{
			baseData.LoadAndSwapWeapon(weapon_id);
		}

		// Replays idle so that the stand clip matches the new weapon suffix.
		PlayIdle();
	}

	public void SwapHeroAndWeapon(int hero_id,int weapon_id)
	{
		// A hero_id of -1, or the current hero's id, takes the weapon-only path.
		if(baseData.hero_id==hero_id||hero_id==-1)
		{
			SwapWeapon(weapon_id);
		}
		else
		{
			baseData.Release();
			baseData=null;
			baseData=new SKHeroObjData(hero_id,weapon_id,isLight);
			isFinish=false;
			LoadAndInit();
		}
	}

	public void Play(Hero_Anim anim)
	{
		Play(anim,0);
	}

	public void Play(Hero_Anim anim,int id)
	{
		string anim_name="stand";
		string weapon_anim="none";

		// With no weapon, or a weapon_type outside 0 to 6, the suffix stays "none". For example,
		// an idle hero then plays "stand_none".
		if(baseData.weapon_id!=-1)
		{
			if(baseData.weapon_type==0)
			{
				weapon_anim="heavy";
			}
			else if(baseData.weapon_type==1)
			{
				weapon_anim="spear";
			}
			else if(baseData.weapon_type==2)
			{
				weapon_anim="sword";
			}
			else if(baseData.weapon_type==3)
			{
				weapon_anim="dual_sword";
			}
			else if(baseData.weapon_type==4)
			{
				weapon_anim="fan";
			}
			else if(baseData.weapon_type==5)
			{
				weapon_anim="fist";
			}
			else if(baseData.weapon_type==6)
			{
				weapon_anim="bow";
			}
		}

		switch(anim)
		{
		case Hero_Anim.IDLE:
			anim_name="stand_"+weapon_anim;
			break;
		case Hero_Anim.YUN_XUAN:
			anim_name="com_yunxuan";
			break;
		case Hero_Anim.RUN:
			anim_name="run_"+weapon_anim;
			break;
		case Hero_Anim.DEAD:
			// The id wraps into the range 0 to 2, so an id of 4 plays "dead_1".
			id%=3;
			anim_name="dead_"+id;
			break;
		case Hero_Anim.WIN:
			// Any id modulo 1 is 0, so this always plays "win_0".
			anim_name="win_"+id%1;
			break;
		}

		Play(anim_name);
	}

	public void PlayIdle()
	{
		Play(Hero_Anim.IDLE);
	}

	public void Play(string anim)
	{
		boneAnim.Play(anim);
		boneAnim.ForceAnimationEvent(anim,0);
	}
}
