/*
 * Keeps the lists of NGUI atlases for item icons and hero images and applies one of them to a
 * KIconTextureSprite. sGetTexture turns an icon ID into an atlas index by integer division by the
 * per-atlas count. sResetKTextureSpr sets that atlas, uses the ID itself as the sprite name, sets
 * the UV rectangle and scales the sprite's GameObject to its mIconSizeTmp. InitData only sets
 * sIsInited and does not touch the lists.
 */
using UnityEngine;
using System.Collections;

public class KInvenroyTextureManager
{

    /// <summary>
    /// Index i holds the atlas covering icon IDs i*sIconSplitNum through (i+1)*sIconSplitNum-1.
    /// </summary>
    public static ArrayList sArrTexture_Icon = new ArrayList();
    public static ArrayList sArrTexture_Hero = new ArrayList();

    public static int sIconSplitNum = 144; //every icon integrate-textures num
    public static int sHeroSplitNum = 64;

    public static bool sIsInited = false;

	public static void InitData()
	{
        if (sIsInited)
        {
            return;
        }
        sIsInited = true;
	}

    /*
     * Icon always be 512 / 144 = 3 resolution; contain 144 item icon 
     * Hero icon can be 256 / 64 = 4 resolution ; contain 64 item icon 
     */
    public static UIAtlas sGetTexture(KTextureType textureType, int id)
    {
        switch (textureType)
        {
            case KTextureType.Hero:
                    {
                        // For example hero ID 130 with 64 per atlas gives atlas 2; an index
                        // outside the list is logged and replaced with 0.
                        int textureID = id / sHeroSplitNum;
                        if (textureID < 0 || textureID >= sArrTexture_Hero.Count)
                        {
                            Debug.LogError("texture id out of bound :" + id 
                                +", heroSplitNum:" + sHeroSplitNum + ", hero Count :" + sArrTexture_Hero.Count + ", texture id:"+textureID);
                            textureID = 0;
                        }
                        return (UIAtlas)sArrTexture_Hero[textureID];
                    }
            case KTextureType.Icon:
                    {
                        int textureID = id / sIconSplitNum;
                        if (textureID < 0 || textureID >= sArrTexture_Icon.Count)
                        {
                            Debug.LogError("texture id out of bound :" + id + ", sArrTexture_Icon:"
                                +sIconSplitNum +", icon count:" + sArrTexture_Icon.Count + ", texture id:" + textureID);
                            textureID = 0;
                        }
                        return (UIAtlas)sArrTexture_Icon[textureID];
                    }
        }

        // Reached only for texture types other than Hero and Icon.
        Debug.LogWarning(" sGetTexture Null! ");

        return null;
    }



    //for id which is not the id in list such as equip_id
    public static void sResetKTextureSpr(KTextureType textureType, int id, KIconTextureSprite spr)
    {
        // Defaults to clipping heroes and a full UV rectangle.
        sResetKTextureSpr(textureType, id, spr, true, new Rect(0,0,1f,1f));
    }

	public static void sResetKTextureSpr(KTextureType textureType, int id, KIconTextureSprite spr, bool clipHero, Rect uvRect)
	{
		spr.mSprite.atlas = sGetTexture(textureType, id);
		
		switch (textureType)
		{
		    case KTextureType.Icon :
                    spr.mSprite.uvRect = uvRect;
                    // The sprite name is the decimal ID, e.g. icon 300 is sprite "300" in atlas
                    // 300/144 = 2.
                    spr.mSprite.spriteName = ""+id;
                    spr.mSprite.MakePixelPerfect();
                break;
            case KTextureType.Hero :
                    if (clipHero)
                    {
                        spr.mSprite.uvRect = new Rect(0.1533267f, 0.1666667f, 0.8333333f, 0.8333333f); //head icon from Hero
                        // Overrides the caller's size so the clipped head is scaled to 76.
                        spr.mIconSizeTmp = 76;
                    }
                    else
                    {
                        spr.mSprite.uvRect = uvRect;
                    }

                    spr.mSprite.spriteName = "" + id;
                    spr.mSprite.MakePixelPerfect();
                    break;
		}
        
		// Sets only x and y after MakePixelPerfect and keeps the existing z scale.
		Vector3 scale = spr.gameObject.transform.localScale;
		scale.x = spr.mIconSizeTmp;
		scale.y = spr.mIconSizeTmp;
		spr.gameObject.transform.localScale = scale;
	}
}
