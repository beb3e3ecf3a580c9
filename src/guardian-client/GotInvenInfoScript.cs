/*
 * Shows a popup that describes one inventory entry. SetInvenInfo fills the grid cell, the name and
 * the description, and makes the popup visible. Awake wires the OK button, and also the close
 * button when it is found at Undraggable/CloseButton under frame. Awake also stores the OK label's
 * starting text, so each SetInvenInfo can restore it after InitBtnOK has changed it. A callback
 * set by SetInvenInfoWithCallBack runs with the shown entry after OK closes the popup. Closing
 * with the close button drops the callback without calling it.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 获得物品的说明框 (KConnectPanel/Evdevan_GotInvenInfo)
/// </summary>
public class GotInvenInfoScript : MonoBehaviour
{
    public GameObject frame;
    public UIButton btnOK;
    public InventoryGrid mInventoryGrid;
    public UILabel mLabel_Name;
    public UILabel mLabel_Desc;

    private InventoryBase mInvent;
    private OnClickCallBackDelegate mOKCallback;
    private string mDefaultOKText = null;

    void Awake()
    {
        UIEventListener.Get(btnOK.gameObject).onClick = BtnCallback_OK;

        Transform closeTrans = frame.transform.FindChild("Undraggable");
        if (closeTrans != null)
        {
            closeTrans = closeTrans.FindChild("CloseButton");
        }
        if (closeTrans != null)
        {
            UIEventListener.Get(closeTrans.gameObject).onClick = GotInvenInfoClose;
        }

        UILabel okLabel = btnOK.GetComponentInChildren<UILabel>();
        if (okLabel != null)
        {
            mDefaultOKText = okLabel.text;
        }
    }

    public void SetInvenInfo(JsonData jsonData)
    {
        SetInvenInfo(new InventoryBase(jsonData));
    }

    public void SetInvenInfo(InventoryBase invent)
    {
        // A null entry is ignored, so the popup keeps whatever it showed before.
        if (invent == null)
        {
            return;
        }

        mInvent = invent;
        // Cleared here so that a callback from an earlier call does not fire for this entry.
        mOKCallback = null;
        Show();

        if (mDefaultOKText != null)
        {
            InitBtnOK(mDefaultOKText);
        }

        mInventoryGrid.SetInventoryData(invent);
        mLabel_Name.text = sGetInvenName(invent);
        mLabel_Desc.text = sGetInvenDesc(invent);
    }

    public void SetInvenInfoWithCallBack(InventoryBase invent, OnClickCallBackDelegate callback)
    {
        SetInvenInfo(invent);
        // This is set after SetInvenInfo because that call clears mOKCallback; swapping the two
        // lines would lose the callback.
        mOKCallback = callback;
    }

    public void InitBtnOK(string text)
    {
        UILabel okLabel = btnOK.GetComponentInChildren<UILabel>();
        if (okLabel != null)
        {
            okLabel.text = text;
        }
    }

    public void GotInvenInfoClose(GameObject go)
    {
        mOKCallback = null;
        gameObject.SetActive(false);
    }

    void BtnCallback_OK(GameObject go)
    {
        // Both values are copied first because GotInvenInfoClose clears mOKCallback. The callback
        // therefore runs only after the popup is already inactive.
        OnClickCallBackDelegate callback = mOKCallback;
        InventoryBase invent = mInvent;

        GotInvenInfoClose(go);

        if (callback != null)
        {
            callback(invent);
        }
    }

    // 父节点在场景里可能是关着的
    void Show()
    {
        Transform trans = transform;
        // Activates this object and each ancestor, walking up until the scene root or the first
        // node that has a KConnectPanel. That node is left as it is.
        while (trans != null && trans.GetComponent<KConnectPanel>() == null)
        {
            trans.gameObject.SetActive(true);
            trans = trans.parent;
        }
    }

    static string sGetInvenName(InventoryBase invent)
    {
        string name = CharInventoryData.sGetInventoryItemName(invent.type, invent.id);

        // For example, a level-3 entry gets the name plus " +3". Treasures and level-0 entries get
        // no suffix.
        if (invent.level > 0 && invent.type != KGameDefine.InventoryType.TREASURE)
        {
            name += " +" + invent.level;
        }
        return name;
    }

    static string sGetInvenDesc(InventoryBase invent)
    {
        switch (invent.type)
        {
            case KGameDefine.InventoryType.ITEM:
                return KMulLanguage.sGetItemDesc(invent.id);
            case KGameDefine.InventoryType.HERO:
                return KMulLanguage.sGetHeroDesc(invent.id);
            case KGameDefine.InventoryType.CHEST:
                return KMulLanguage.sGetChestDesc(invent.id);
            case KGameDefine.InventoryType.CLIP:
                return InventoryClip.sGetDesc(invent.id);
            case KGameDefine.InventoryType.TREASURE:
                return Treasure.sGetDesc(invent.id);
        }
        // Types not listed above get an empty description.
        return string.Empty;
    }
}
