/*
 * Base inventory cell that shows an icon and a name. Awake looks up either reference from the
 * children when it is not assigned, then calls the empty SelfInit hook that subclasses can
 * override. The short InitItem uses size 80 with no hero clipping.
 */
using UnityEngine;

public class KInventoryItem : MonoBehaviour
{
	public KIconTextureSprite mIconTextureSpr;
	public UILabel mNameLabel;

	public virtual void SelfInit ()
	{
	}
	
	void Awake ()
	{
		if ( mIconTextureSpr == null )
		{
			mIconTextureSpr = GetComponentInChildren<KIconTextureSprite> ();
		}
		
		if ( mNameLabel == null )
		{
			mNameLabel = GetComponentInChildren<UILabel> ();
		}
		
		SelfInit ();		
	}
	
	public virtual void InitItem ( KGameDefine.InventoryType invType , int id )
	{
		InitItem ( invType, id, 80, false );
	}
	
	public virtual void InitItem ( KGameDefine.InventoryType invType, int id, int size, bool clipHero )
	{
		// Hero skills use the two-argument icon init and an empty name. Other types pass size and
		// clipping and look up the item name.
		if ( invType == KGameDefine.InventoryType.HERO_SKILL )
		{
			mNameLabel.text = string.Empty;
			mIconTextureSpr.Init ( invType, id );	
		}
		else
		{
			mIconTextureSpr.Init ( invType, id, size, clipHero );
			mNameLabel.text 	= CharInventoryData.sGetInventoryItemName ( invType, id );
		}
	}
}
