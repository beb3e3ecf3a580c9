/*
 * Fills a small character info pane from ValvaVio_Caches. InitComps stores the owning sub panel
 * and calls UpdateComps, which finds children by name, shows the hero head icon, level and
 * nickname, and binds the background and skill buttons. Each button closes the owning sub panel
 * and opens the inventory or skill sub panel, but only when the main scene manager exists.
 * UpdateComps can be called again to refresh, reusing the icon found the first time.
 */
using UnityEngine;
using UIExtensions;


public class KSimpleCharInfoPane : MonoBehaviour
{

    KIconTextureSprite mHeroHeadIcon;

    KSubPanelBase mSubPane;

    public void InitComps(KSubPanelBase subPane)
    {
        mSubPane = subPane;
        UpdateComps();
    }

    public void UpdateComps()
    {
        if(mHeroHeadIcon == null)
        {
            mHeroHeadIcon = transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
        }

        mHeroHeadIcon.mSprite.pivot = UIWidget.Pivot.Bottom;


        mHeroHeadIcon.Init(KGameDefine.InventoryType.HERO, ValvaVio_Caches.sCharData.mHeroID, 120, false);
        mHeroHeadIcon.transform.localPosition = new Vector3(-93, -41, -2);
        // The stored level is shown plus one, so 0 displays as "Lv:1"; "[-]" closes the colour tag
        // that LABEL_COLOR_LEVEL opens.
        transform.FindChild("Label_LV").GetComponent<UILabel>().text = "Lv:" + KGameDefine.LABEL_COLOR_LEVEL + (ValvaVio_Caches.sCharData.mLevel + 1) + "[-]";
        transform.FindChild("Label_Name").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_CONNECT_COMM_HINT_6", ValvaVio_Caches.sKCharInfo.mNickName);

        UIEventListener.Get(transform.FindChild("Background").gameObject).onClick = BtnCallback_GoInventory;
        UIEventListener.Get(transform.FindChild("Skill").gameObject).onClick = BtnCallback_Skill;
    }


    void BtnCallback_GoInventory(GameObject go)
    {
        if (KCoreManager.GetInst().mMainSceneManager != null)
        {
            mSubPane.ClosePanel();
            KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.INVENTORY);
        }
    }

    void BtnCallback_Skill(GameObject go)
    {
        if (KCoreManager.GetInst().mMainSceneManager != null)
        {
            mSubPane.ClosePanel();
            KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.SKILL);
        }
    }
}
