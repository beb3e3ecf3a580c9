/*
 * Shows an item icon with an optional name label and a rarity frame tinted by rarity. The shorter
 * Init overloads fill in defaults. The id-only form looks up rarity in the hero or pet data and
 * uses 0 for other types, and every overload ends in the four-argument form, with showName true
 * unless given.
 */
using UnityEngine;

public class KRareItemIconTextureSprite : MonoBehaviour
{
	public UILabel					mLabelName;
	public KIconTextureSprite		mIconTextureSprite;
	public UISprite					mSprite_RareSpr;
	
	public void	Init(KGameDefine.InventoryType inventoryType, int id)
	{
		int rare			= 0;
		if(inventoryType == KGameDefine.InventoryType.HERO)
		{
			rare			= KGameData.sJSData_HeroData[id]["rare"].toInt();
		}
		else if(inventoryType == KGameDefine.InventoryType.PET)
		{
			rare			= KGameData.sJSData_PetData[id]["rare"].toInt();
		}

		Init(inventoryType, id, rare);		
	}

	public void Init(KGameDefine.InventoryType inventoryType, int id, int rare)
	{
		Init(inventoryType, id, rare, true);
	}

	public void Init(KGameDefine.InventoryType inventoryType, int id, int rare, bool showName)
	{
		mIconTextureSprite.Init(inventoryType, id);

		bool	isOk		= true;
		Color	color 		= Color.white;
		switch(inventoryType)
		{
			case KGameDefine.InventoryType.EQUIP:
			{
				// Equipment rarity counts from 1, so rare 3 uses colour index 2, and rare must be
				// at least 1.
				color		= KGameDefine.sColors_EquipRare[rare - 1];
				break;
			}
			case KGameDefine.InventoryType.HERO:
			case KGameDefine.InventoryType.PET:
			{
				// Hero and pet rarity index the colour table directly, so rare 3 uses index 3.
				color			= KGameDefine.sColors_HeroPetRare[rare];
				break;
			}
			default:
			{
				isOk			= false;
				break;
			}
		}

		if(showName)
		{
			mLabelName.gameObject.SetActive(true);
			mLabelName.text		= CharInventoryData.sGetInventoryItemName(inventoryType, id);
		}
		else
		{
			mLabelName.gameObject.SetActive(false);
		}

		if(isOk)
		{
			mSprite_RareSpr.color		= color;
			mSprite_RareSpr.gameObject.SetActive(true);
			// The frame is scaled to 100 for heroes and pets and to 80 for equipment.
			if(inventoryType == KGameDefine.InventoryType.HERO || inventoryType == KGameDefine.InventoryType.PET)
			{
				mSprite_RareSpr.transform.localScale		= new Vector3(100, 100, 1);
			}
			else
			{
				mSprite_RareSpr.transform.localScale		= new Vector3(80, 80, 1);
			}
		}
		else
		{
			mSprite_RareSpr.gameObject.SetActive(false);
		}
	}
}
