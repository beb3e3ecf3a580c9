/*
 * Shows an inventory item's icon on an NGUI sprite by translating the item's base ID into an icon
 * ID through per-type data tables and handing that to KInvenroyTextureManager, which picks the
 * atlas, sprite name and scale. Every public Init overload funnels into one private Init. That
 * Init stores the parameters, maps the ID, shows or hides the GameObject by inventory type and
 * finally scales it to mIconSizeTmp. If nothing calls Init before Start, Start initializes from
 * the inspector-set _mInventoryType and mItemBaseID.
 */
using UnityEngine;
using System;

public class KIconTextureSprite : MonoBehaviour
{
    public UISprite mSprite;
    /// <summary>
    /// Target icon size in local-scale units; Init overwrites it with the requested size, and the
    /// clipped-hero path can change it again to 76.
    /// </summary>
    public int mIconSizeTmp = 80; //default 80

    public bool mClipHero = true;

    /// <summary>
    /// Base ID from the item list; the icon ID actually drawn is looked up from it and kept in
    /// _mID.
    /// </summary>
    public int mItemBaseID = 0; // hero ID is not iconID !
    private int _mID = 0;
    public KGameDefine.InventoryType _mInventoryType = KGameDefine.InventoryType.ITEM;

    /// <summary>
    /// Set only by an Init call that passes the ID check, so Start does not re-initialize a sprite
    /// that was already set up from code.
    /// </summary>
    private bool mInited = false;
    // Use this for initialization
    void Awake()
    {
        mSprite = this.gameObject.GetComponent<UISprite>();
    }

    void Start()
    {
        if (mSprite == null)
        {
            mSprite = this.gameObject.GetComponent<UISprite>();
        }
        if (!mInited)
        {
            Init(_mInventoryType, mItemBaseID);
        }

    }

    
    /// <summary>
    /// Re-applies the stored type and base ID with the current size and clip flag.
    /// </summary>
    public void UpdateTexture()
    {
        Init(_mInventoryType, mItemBaseID);
    }

    /**
     * id: id from list such item_id, equip_id, hero_id ...
     */
    private int InventoryID2IconID(KGameDefine.InventoryType inventoryType, int id)
    {
        // Every table is read with the same texture_id key; a lookup that throws is logged and the
        // method falls through to return 0.
        string iconKeyID = "texture_id"; //for all others

        try
        {
            switch (inventoryType)
            {
                case KGameDefine.InventoryType.CHEST :
                    return KGameData.sJsData_ChestData[(id)][iconKeyID].toInt();
                case KGameDefine.InventoryType.HERO :
                    return KGameData.sJSData_HeroData[(id)][iconKeyID].toInt();
                case KGameDefine.InventoryType.EQUIP :
                    return KGameData.sJSData_EquipInfo[(id)][iconKeyID].toInt();
                case KGameDefine.InventoryType.GEM :
                    return KGameData.sJSData_GemData[(id)][iconKeyID].toInt();
                case KGameDefine.InventoryType.ITEM :
                    return KGameData.sJSData_ItemData[(id)][iconKeyID].toInt();
                case KGameDefine.InventoryType.PET :
                    return KGameData.sJSData_PetData[(id)][iconKeyID].toInt();

                case KGameDefine.InventoryType.CLIP :
                    return KGameData.sJsData_Treasure_Clip[(id)][iconKeyID].toInt();
                case KGameDefine.InventoryType.TREASURE :
                    return KGameData.sJsData_Treasure[(id)][iconKeyID].toInt();
                case KGameDefine.InventoryType.FRAGMENT :
                    return KGameData.sJSData_FragmentData[(id)][iconKeyID].toInt();
                default:
                    //other is 0 = NONE
                    break;
            }
        }
        catch (System.Exception e )
        {
            Debug.LogError(e.ToString());
        }

        // Reached for NONE, for unlisted types and for failed lookups; only non-NONE types log a
        // warning, and every such case returns 0.
        if (inventoryType != KGameDefine.InventoryType.NONE)
        {
            Debug.LogWarning("Inventory Type:" + inventoryType + " out of bound! id = " + id);
        }

        return 0;
    }

    public void Init( KGameDefine.InventoryType inventoryType, int id)
    {
        Init(inventoryType, id, mIconSizeTmp, mClipHero);
    }

    /// <summary>
    /// Unlike the two-argument overload, this one clips every type except HERO, so heroes drawn
    /// through it show their full texture.
    /// </summary>
    public void Init(KGameDefine.InventoryType inventoryType, int id, int size) { Init(inventoryType, id, size, inventoryType != KGameDefine.InventoryType.HERO); }

    public void Init(KGameDefine.InventoryType inventoryType, int id, int size, bool clipHero)
    {
        Init(inventoryType, id, size, clipHero, new Rect(0,0,1f,1f));
    }


    public void InitWithUV(KGameDefine.InventoryType inventoryType, int id, int size, Rect uvRect)
    {
        Init(inventoryType, id, size, false, uvRect);
    }

    private void Init(KGameDefine.InventoryType inventoryType, int id, int size, bool clipHero, Rect uvRect)
    {
        // A negative ID returns before mInited is set, so a later Start still tries the inspector
        // values.
        if (id < 0)
        {
            Debug.LogError("ID < 0");
            return;
        }

        mInited = true;
        mClipHero = clipHero;
        mIconSizeTmp = size;
        mItemBaseID = id;

        _mID = InventoryID2IconID(inventoryType, mItemBaseID);
        if (_mID < 0)
        {           
            Debug.LogError("icon ID  < 0 : "+mItemBaseID + ", mID:" + _mID + ", type:" + inventoryType.ToString());
        }


        _mInventoryType = inventoryType;

        // NONE hides the object; HERO goes to the hero atlas with the clip flag and uvRect; all
        // other types use the icon atlas with a full UV rectangle, so uvRect reaches only heroes.
        switch (inventoryType)
        {
            case KGameDefine.InventoryType.NONE :
                    this.gameObject.SetActive(false);
                    break;
            case KGameDefine.InventoryType.HERO :
                    this.gameObject.SetActive(true);
                    KInvenroyTextureManager.sResetKTextureSpr(KTextureType.Hero, _mID, this, mClipHero, uvRect);
                    break;
            default:
                    if (!mClipHero)
                    {
                        // Unclipped non-hero icons are forced to 80 regardless of the size
                        // argument.
                        mIconSizeTmp = 80;
                    }
                    this.gameObject.SetActive(true);
                    KInvenroyTextureManager.sResetKTextureSpr(KTextureType.Icon, _mID, this);
                    break;
        }

        
        // The manager has already scaled the sprite; this second scale picks up any size it
        // changed, e.g. a clipped Init(HERO, id, 100) ends at 76 by 76 because the manager set
        // mIconSizeTmp to 76.
        if (this.gameObject.activeSelf)
        {
            Vector3 scale = new Vector3(mIconSizeTmp, mIconSizeTmp, 1.0f);
            this.gameObject.transform.localScale = scale;
        }
    }

    public void SetColor(Color color)
    {
        mSprite.color = color;
    }
}
