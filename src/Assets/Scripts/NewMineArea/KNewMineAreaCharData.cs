/*
 * Represents one mine slot on the new mine-area map, keyed by a KMineCharData record from
 * KNewMineAreaPanel. Init stores the record and panel, sets the sprite from the mine level, shows
 * or hides the slot and binds the click. A click records the slot on the panel and then opens the
 * rob panel for an empty mine, the exploit panel for the player's own mine, or first fetches the
 * owner's data from the server before opening the rob panel. ReInitByMineCharData shows the
 * owner's hero icon only for other players' mines.
 */
using UnityEngine;
using SimpleJSON;
using LitJson;

public class KNewMineAreaCharData : MonoBehaviour
{
    [HideInInspector]
    public KNewMineAreaPanel.KMineCharData mMineCharData;
    KNewMineAreaPanel mAreaPanel;
    public UISprite mSprite;//资源矿图片指针

    public void Init(KNewMineAreaPanel.KMineCharData mineAreaCharData, KNewMineAreaPanel mineAreaPanel)
    {
        mMineCharData = mineAreaCharData;
        mAreaPanel = mineAreaPanel;

        mSprite.spriteName = sGetMineSpriteName(mMineCharData.mMineLevel);
        mSprite.MakePixelPerfect();
        ReInitByMineCharData();
        UIEventListener.Get(this.gameObject).onClick = ClickProc;
    }

    public static string sGetMineSpriteName(int mineIndex)
    {
        // For example, mine level 3 gives the sprite name n_3.
        return "n_" + mineIndex.ToString();
    }

    void ClickProc(GameObject obj)
    {
        // The panel is told which slot was clicked before any subpanel opens.
        mAreaPanel.mNowMineAreaCharData = mMineCharData;
        if (mMineCharData.mChar_uid == 0)
        {
            //Open the Rob Panel
            mAreaPanel.robPanel.Open(mMineCharData);
        }
        else if (ValvaVio_Caches.sLoginCharInfo.char_uid == mMineCharData.mChar_uid)
        {
            //Open the explo panel
            mAreaPanel.exploitPanel.OpenPanel();           
        }
        else
        {
            // For another player's mine, the current data is requested before the rob panel opens.
            KCoreManager.sGetConnectPanel().Connect(NetAction.NewMineArea_GetUserData, new GetNetActionData(GNID_GetCharDetail), new NetConnectSuccesCallback(NCDCallback_GetCharDetail));
        }
    }

    string GNID_GetCharDetail()
    {
        JSONClass body = new JSONClass();

        // The request names the mine owner's character uid.
        body["target_char_uid"].AsLong = mMineCharData.mChar_uid;


        return body.ToJsonString();
    }

    void NCDCallback_GetCharDetail(JsonData jsonData)
    {
        JsonData user_mine_data = jsonData["user_mine_data"];

        // The fetched record replaces this slot's record, but the panel's mNowMineAreaCharData
        // still holds the record set on click.
        mMineCharData = KNewMineAreaPanel.sCreateKMineCharDataByJson(user_mine_data);

        mAreaPanel.robPanel.Open(mMineCharData);
    }



    public void ReInitByMineCharData()
    {
        // An end timestamp of 0 marks a slot with no server data, and such a slot is hidden.
        if (mMineCharData.mExploitEndTS == 0)
        {
            //this area char hasnot inited with data from server
            this.gameObject.SetActive(false);
        }
        else
        {
            //this area char has inited with data from server
            this.gameObject.SetActive(true);

            KIconTextureSprite textureSprite = this.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
            // The hero icon is hidden first, so it stays hidden for the player's own mine or when
            // no hero id is set.
            textureSprite.gameObject.SetActive(false);

            if (ValvaVio_Caches.sLoginCharInfo.char_uid != mMineCharData.mChar_uid
                && mMineCharData.mainHeroID >= 0)
            {
                textureSprite.gameObject.SetActive(true);

                textureSprite.Init(KGameDefine.InventoryType.HERO, mMineCharData.mainHeroID);
            }
        }
    }

    public void Close()
    {
        this.gameObject.SetActive(false);

    }


}
