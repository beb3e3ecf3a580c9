/*
 * Shows the player's friend lists in a tabbed panel and keeps the local copies in step with the
 * server's replies. OpenPanel requests the player's own friend list. Its callback localizes the
 * labels, fills mListMyFriendsInfo and shows the MyFriend tab. Every tab is drawn by InitPanel,
 * which rebuilds the grid through ResetUpdateFriendGrid from entries whose state matches that tab.
 * All tabs except the recommended/search tab filter that one list. That tab uses
 * mListRandomOrSearchFriendInfo, which is fetched on first view, on refresh or on search. Update,
 * add, delete and the bulk accept/refuse replies edit mListMyFriendsInfo in place, then redraw the
 * current tab and the request badge.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class KFriendPanel : MonoBehaviour, KSubPanelBase
{
    /// <summary>
    /// Tabs of the panel; InitPanel maps each one to a single FriendState filter and to the list it
    /// reads.
    /// </summary>
    public enum TagPanel
    {
        MyFriend,
        FriendRequest,
        NetFriendAndSearchResult,
        MyFriendRequest,
        BlackList
    }

    public KConnectPanel mConnectPanel;
    public KFriendOptionPopMenu mFriendOptionPopMenu;
    public UIDraggablePanel mDragPanel;
    public UIButton mButton_Tag_MyFriend;
    public UIButton mButton_Tag_Request;
    public UIButton mButton_Tag_SearchAndRandom;
    public UIButton mButton_Tag_MyFriendRequest;
    public UIButton mButton_Tag_BlackList;
    public UIInput mInput_Search;
    public UIButton mButton_Search;
    public UIButton mButton_RefreshRandom;
    public UIButton mButton_AccpetAll;
    public UIButton mButton_RefuseAll;
    public UIButton mButton_Close;
    public KDragPanelHintArrow mDragPanelHintAuto;
    public GameObject mGO_FriendRequestHint;
    public UIGrid mGrid;
    public KFriendGrid mKFriendBase;
    /// <summary>
    /// Every FriendState except the recommended/search results lives here, so most tabs are
    /// filtered views of this one list.
    /// </summary>
    [HideInInspector] public List<FriendSimpleInfo> mListMyFriendsInfo = new List<FriendSimpleInfo>();
    [HideInInspector] public List<FriendSimpleInfo> mListRandomOrSearchFriendInfo = new List<FriendSimpleInfo>();
    /// <summary>
    /// Chooses the payload GNID_GET_NET_FRIEND_DATA builds; it must be set before each
    /// GET_NET_FRIEND_DATA request.
    /// </summary>
    private bool mIsSearch = false;
    /// <summary>
    /// Grid cells currently shown; ResetUpdateFriendGrid destroys and refills it on every redraw.
    /// </summary>
    private List<KFriendGrid> mListFriendGridObj = new List<KFriendGrid>();
    private CommCallback mCloseCallback;
    private TagPanel mCurPanelTag;
    /// <summary>
    /// Set once the first recommended/search reply arrives; OpenPanel clears it so the tab fetches
    /// again after reopening.
    /// </summary>
    private bool mIsGetNetFriendDataDone = false;

    void Awake()
    {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_Tag_MyFriend.gameObject).onClick = BtnCallback_Tag_MyFriend;
        UIEventListener.Get(mButton_Tag_Request.gameObject).onClick = BtnCallback_Tag_Request;
        UIEventListener.Get(mButton_Tag_SearchAndRandom.gameObject).onClick = BtnCallback_Tag_SearchAndRandom;
        UIEventListener.Get(mButton_Tag_MyFriendRequest.gameObject).onClick = BtnCallback_Tag_MyFriendRequest;
        UIEventListener.Get(mButton_Tag_BlackList.gameObject).onClick = BtnCallback_Tag_BlackList;
        UIEventListener.Get(mButton_Search.gameObject).onClick = BtnCallback_Search;
        UIEventListener.Get(mButton_RefreshRandom.gameObject).onClick = BtnCallback_RefreshRandom;
        UIEventListener.Get(mButton_AccpetAll.gameObject).onClick = BtnCallback_AccpetAll;
        UIEventListener.Get(mButton_RefuseAll.gameObject).onClick = BtnCallback_RefuseAll;
    }

    /// <summary>
    /// The template cell is hidden and the search box reset before the request; the panel itself
    /// becomes active only in the reply callback.
    /// </summary>
    public void OpenPanel(CommCallback closeCallback)
    {
        mKFriendBase.gameObject.SetActive(false);
        mInput_Search.text = mInput_Search.defaultText;
        mIsGetNetFriendDataDone = false;
        mCloseCallback = closeCallback;
        mConnectPanel.Connect(NetAction.GET_MY_FRIEND_DATA, null, NCDCallback_GET_MY_FRIEND_LIST_DATA);
    }

    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }

    private void InitPanel(TagPanel tag)
    {
        // Opening the recommended/search tab with nothing loaded sends a request instead of
        // drawing. The reply sets mIsGetNetFriendDataDone and calls back into this method, which
        // then skips this branch, so the fetch does not repeat.
        if (tag == TagPanel.NetFriendAndSearchResult && mListRandomOrSearchFriendInfo.Count == 0 && mIsGetNetFriendDataDone == false)
        {
            mIsSearch = false;
            mConnectPanel.Connect(NetAction.GET_NET_FRIEND_DATA, GNID_GET_NET_FRIEND_DATA, NCDCallback_GET_NET_FRIEND_DATA);
            return;
        }
        mButton_Tag_MyFriend.GetComponent<KTagButton>().SetSelect(false);
        mButton_Tag_Request.GetComponent<KTagButton>().SetSelect(false);
        mButton_Tag_SearchAndRandom.GetComponent<KTagButton>().SetSelect(false);
        mButton_Tag_MyFriendRequest.GetComponent<KTagButton>().SetSelect(false);
        mButton_Tag_BlackList.GetComponent<KTagButton>().SetSelect(false);

        // mCurPanelTag is what the cache-update methods redraw, so it must be set for each tab
        // shown.
        mCurPanelTag = tag;
        mButton_AccpetAll.gameObject.SetActive(false);
        mButton_RefuseAll.gameObject.SetActive(false);
        mButton_RefreshRandom.gameObject.SetActive(false);
        switch (tag)
        {
            case TagPanel.MyFriend:
                ResetUpdateFriendGrid(FriendState.IS_FRIEND, mListMyFriendsInfo);
                mButton_Tag_MyFriend.GetComponent<KTagButton>().SetSelect(true);
                break;
            case TagPanel.FriendRequest:
                mButton_Tag_Request.GetComponent<KTagButton>().SetSelect(true);
                ResetUpdateFriendGrid(FriendState.OPPOSITE_FRD_REQUEST_SENDED, mListMyFriendsInfo);
                mButton_AccpetAll.gameObject.SetActive(true);
                mButton_RefuseAll.gameObject.SetActive(true);
                // Accept-all and refuse-all stay visible on this tab but are disabled when no
                // incoming request exists.
                int count = 0;
                for (int i = 0; i < mListMyFriendsInfo.Count; i++)
                {
                    if (mListMyFriendsInfo[i].mState == FriendState.OPPOSITE_FRD_REQUEST_SENDED)
                    {
                        count++;
                    }
                }
                if (count == 0)
                {
                    mButton_AccpetAll.KSetIsEnable(false);
                    mButton_RefuseAll.KSetIsEnable(false);
                }
                else
                {
                    mButton_AccpetAll.KSetIsEnable(true);
                    mButton_RefuseAll.KSetIsEnable(true);
                }
                break;
            case TagPanel.NetFriendAndSearchResult:
                mButton_Tag_SearchAndRandom.GetComponent<KTagButton>().SetSelect(true);
                ResetUpdateFriendGrid(FriendState.NOT_RELATION, mListRandomOrSearchFriendInfo);
                mButton_RefreshRandom.gameObject.SetActive(true);
                break;
            case TagPanel.BlackList:
                ResetUpdateFriendGrid(FriendState.IN_SELF_BLACK_LILST, mListMyFriendsInfo);
                mButton_Tag_BlackList.GetComponent<KTagButton>().SetSelect(true);
                break;
            case TagPanel.MyFriendRequest:
                mButton_Tag_MyFriendRequest.GetComponent<KTagButton>().SetSelect(true);
                ResetUpdateFriendGrid(FriendState.SELF_FRD_REQUEST_SENDED, mListMyFriendsInfo);
                break;
        }
        mButton_Close.GetComponentInChildren<UISprite>().panel.Refresh();
    }

    /// <summary>
    /// Cells come in pairs: the match count is raised to at least 1 and then to the next even
    /// number, and the extra cell is blanked with SetToNull. For example, 3 matching entries give 4
    /// cells with the last one blank, and 0 matches give 2 blank cells.
    /// </summary>
    private void ResetUpdateFriendGrid(FriendState friendState, List<FriendSimpleInfo> listData)
    {
        mKFriendBase.gameObject.SetActive(true);
        mDragPanel.ResetPosition();
        int count = mListFriendGridObj.Count;
        for (int i = 0; i < count; i++)
        {
            // Unparenting before Destroy keeps the old cells out of mGrid.Reposition, because
            // Unity destroys objects only later in the frame.
            mListFriendGridObj[i].transform.parent = null;
            Destroy(mListFriendGridObj[i].gameObject);
        }
        mListFriendGridObj.Clear();

        List<FriendSimpleInfo> inflist = new List<FriendSimpleInfo>();
        count = 0;
        for (int i = 0; i < listData.Count; i++)
        {
            if (listData[i].mState == friendState)
            {
                inflist.Add(listData[i]);
                count++;
            }
        }
        if (count > 0)
        {
            mDragPanelHintAuto.SetEnable(true);
        }
        else
        {
            mDragPanelHintAuto.SetEnable(false);
        }
        int min = 1;
        int iNeedCount = count;
        if (iNeedCount < min)
        {
            iNeedCount = min;
        }
        iNeedCount = (iNeedCount % 2 != 0) ? iNeedCount + 1 : iNeedCount;
        for (int i = 0; i < iNeedCount; i++)
        {
            // The template is active while it is cloned, so each copy starts active; it is hidden
            // again after the loop.
            GameObject tmp_go = (GameObject)Instantiate(mKFriendBase.gameObject);
            tmp_go.SetActive(true);
            tmp_go.name = "" + i;
            tmp_go.transform.parent = mGrid.transform;
            tmp_go.transform.localScale = new Vector3(1, 1, 1);
            tmp_go.transform.localPosition = new Vector3(0, 0, -10);
            KFriendGrid base_script = tmp_go.GetComponent<KFriendGrid>();
            if (i < count)
            {
                // Filled cells take entries in list order; the index is below count, so inflist[i]
                // always exists.
                base_script.SetFriendGrid(inflist[i], FriendGridClickCallback);
            }
            else
            {
                base_script.SetToNull();
            }
            mListFriendGridObj.Add(base_script);
        }
        mKFriendBase.gameObject.SetActive(false);
        mGrid.Reposition();
        mDragPanel.ResetPosition();
    }

    /// <summary>
    /// Opens the option menu beside the clicked cell. The x offset is 60. The y offset is -10 for a
    /// cell at local y 0 and 90 for any other row.
    /// </summary>
    public void FriendGridClickCallback(object sysObj)
    {
        KFriendGrid clickScrip = (KFriendGrid)sysObj;
        int offsetY = -10;
        if (clickScrip.transform.localPosition.y != 0)
        {
            offsetY = 90;
        }
        Vector3 offsetV3 = new Vector3(60, offsetY, 0);
        mFriendOptionPopMenu.OpenPopMenu(clickScrip, mConnectPanel, offsetV3);
        Debug.Log("char_uid :" + clickScrip.mFriendInfo.mChar_uid);
    }

    /// <summary>
    /// Reply to GET_MY_FRIEND_DATA. It closes any open option menu, shows the panel and then draws
    /// the MyFriend tab.
    /// </summary>
    private void NCDCallback_GET_MY_FRIEND_LIST_DATA(JsonData jsonData)
    {
        mFriendOptionPopMenu.ClosePanel(null);
        gameObject.SetActive(true);
        Transform anchorTrans = transform.FindChild("Anchor").FindChild("Main");
        // Each label index pairs with the same index in languageIDs, so the two arrays must keep
        // the same order and length.
        UILabel[] labelComps = new UILabel[10];
        labelComps[0] = anchorTrans.FindChild("Title").GetComponentInChildren<UILabel>();
        labelComps[1] = anchorTrans.FindChild("TopTags").FindChild("00_Button_Tag_MyFriends").GetComponentInChildren<UILabel>();
        labelComps[2] = anchorTrans.FindChild("TopTags").FindChild("01_Button_Tag_FriendRequest").GetComponentInChildren<UILabel>();
        labelComps[3] = anchorTrans.FindChild("TopTags").FindChild("03_Button_Tag_Search_And_Random").GetComponentInChildren<UILabel>();
        labelComps[4] = anchorTrans.FindChild("TopTags").FindChild("04_Button_Tag_MyFriendRequest").GetComponentInChildren<UILabel>();
        labelComps[5] = anchorTrans.FindChild("TopTags").FindChild("05_Button_Tag_MyBlackList").GetComponentInChildren<UILabel>();
        labelComps[6] = anchorTrans.FindChild("Button_Search").GetComponentInChildren<UILabel>();
        labelComps[7] = anchorTrans.FindChild("Button_AcceptAll").GetComponentInChildren<UILabel>();
        labelComps[8] = anchorTrans.FindChild("Button_RefuseAll").GetComponentInChildren<UILabel>();
        labelComps[9] = anchorTrans.FindChild("Button_Refresh_Random").GetComponentInChildren<UILabel>();
        string[] languageIDs = { "S_FRIENDS", "S_MY_FRIENDS", "S_FRIENDS_REQUEST", "S_RECOMMEND_FRIEND", "S_MY_FRIEND_REQUEST", "S_FRIEND_BLACK_LIST", "S_SEARCH", "S_ACCEPT_ALL", "S_REFUSE_ALL", "S_REFRESH" };
        KMulLanguage.sSetLabelText(labelComps, languageIDs);
        mInput_Search.defaultText = KMulLanguage.sGetText("S_INPUT_TARGET_NAME");
        sLoadFriendDataByJson(mListMyFriendsInfo, jsonData);
        InitPanel(TagPanel.MyFriend);
        UpdateFriendRequestHintNum();
        mButton_Close.GetComponentInChildren<UISprite>().panel.Refresh();
    }

    /// <summary>
    /// Public wrapper that parses the friend_data array into a new list.
    /// </summary>
    public static List<FriendSimpleInfo> sLoadFriendDataByJson(JsonData jsonData)
    {
        List<FriendSimpleInfo> list = new List<FriendSimpleInfo>();
        sLoadFriendDataByJson(list, jsonData);
        return list;
    }

    /// <summary>
    /// Clears the target list first, so a reply without friend_data leaves it empty. The state
    /// integer is cast straight to FriendState.
    /// </summary>
    private static void sLoadFriendDataByJson(List<FriendSimpleInfo> list, JsonData jsonData)
    {
        list.Clear();
        if (jsonData.Contains("friend_data"))
        {
            JsonData friendJD = jsonData["friend_data"];
            int count = friendJD.Count;
            for (int i = 0; i < count; i++)
            {
                FriendSimpleInfo item = new FriendSimpleInfo();
                item.mChar_uid = friendJD[i]["char_uid"].toLong();
                item.mNickName = friendJD[i]["nick_name"].toString();
                item.mHeroID = friendJD[i]["hero_id"].toInt();
                item.mState = (FriendState)friendJD[i]["state"].toInt();
                item.mLevel = friendJD[i]["level"].toInt();
                list.Add(item);
            }
        }
    }

    public void BtnCallback_Close(GameObject obj)
    {
        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
        gameObject.SetActive(false);
    }

    public void BtnCallback_Tag_MyFriend(GameObject obj)
    {
        InitPanel(TagPanel.MyFriend);
    }

    public void BtnCallback_Tag_Request(GameObject obj)
    {
        InitPanel(TagPanel.FriendRequest);
    }

    public void BtnCallback_Tag_SearchAndRandom(GameObject obj)
    {
        InitPanel(TagPanel.NetFriendAndSearchResult);
    }

    public void BtnCallback_Tag_MyFriendRequest(GameObject obj)
    {
        InitPanel(TagPanel.MyFriendRequest);
    }

    public void BtnCallback_Tag_BlackList(GameObject obj)
    {
        InitPanel(TagPanel.BlackList);
    }

    /// <summary>
    /// mIsSearch is set first so that the request built by GNID_GET_NET_FRIEND_DATA carries the
    /// search fields.
    /// </summary>
    public void BtnCallback_Search(GameObject obj)
    {
        mIsSearch = true;

        // An unchanged default prompt and an empty box both show the same prompt dialog and send
        // no request.
        if (mInput_Search.text.CompareTo(mInput_Search.defaultText) == 0)
        {
            mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_INPUT_TARGET_NAME"), CloseErrorSearchCondition, CloseErrorSearchCondition);
        }
        else if (string.IsNullOrEmpty(mInput_Search.text))
        {
            mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_INPUT_TARGET_NAME"), CloseErrorSearchCondition, CloseErrorSearchCondition);
        }
        else
        {
            // For all-digit input, the label text is checked against "-1" and against the cached
            // own id. Any other input is compared with the player's own nickname, ignoring case.
            if (KUtil.RegexCheck(mInput_Search.text, "^([0-9])+$"))
            {
                string charUID = mInput_Search.label.text;
                if (charUID.CompareTo("-1") == 0)
                {
                    mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_NOT_FOUND_TARGET"), CloseErrorSearchCondition, CloseErrorSearchCondition);
                    return;
                }
                else if (charUID.CompareTo(ValvaVio_Caches.sEncodedCharUID) == 0)
                {
                    mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_CANNOT_SEARCH_YOURSELF"), CloseErrorSearchCondition, CloseErrorSearchCondition);
                    return;
                }
            }
            else
            {
                if (mInput_Search.text.ToLower().CompareTo(ValvaVio_Caches.sKCharInfo.mNickName.ToLower()) == 0)
                {
                    mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_CANNOT_SEARCH_YOURSELF"), CloseErrorSearchCondition, CloseErrorSearchCondition);
                    return;
                }
            }
            // CloseErrorSearchCondition is also passed to the connect call, so the search box is
            // reset on that path as well.
            mConnectPanel.Connect(NetAction.GET_NET_FRIEND_DATA, GNID_GET_NET_FRIEND_DATA,
                NCDCallback_GET_NET_FRIEND_DATA, CloseErrorSearchCondition);
        }
    }

    private void CloseErrorSearchCondition()
    {
        mInput_Search.text = mInput_Search.defaultText;
    }

    /// <summary>
    /// A search sends the label text as search_char_uid. A non-search request sends only a fixed
    /// flag field.
    /// </summary>
    private string GNID_GET_NET_FRIEND_DATA()
    {
        SimpleJSON.JSONClass node = new SimpleJSON.JSONClass();
        if (mIsSearch)
        {
            node["search"].AsInt = 1;
            node["search_char_uid"] = mInput_Search.label.text;
        }
        else
        {
            node["hehe"].AsInt = 1;
        }
        return node.ToJsonString();
    }

    /// <summary>
    /// The done flag is set before InitPanel so the redraw takes the drawing path rather than
    /// sending another fetch. The reply then also goes to ValvaVio_Caches.sInitCacheData.
    /// </summary>
    private void NCDCallback_GET_NET_FRIEND_DATA(JsonData jsonData)
    {
        mIsGetNetFriendDataDone = true;
        sLoadFriendDataByJson(mListRandomOrSearchFriendInfo, jsonData);
        InitPanel(TagPanel.NetFriendAndSearchResult);
        mInput_Search.text = mInput_Search.defaultText;
        ValvaVio_Caches.sInitCacheData(jsonData);
    }

    /// <summary>
    /// Refreshing always asks for a non-search result and replaces the current recommended/search
    /// list when the reply arrives.
    /// </summary>
    public void BtnCallback_RefreshRandom(GameObject obj)
    {
        mIsSearch = false;
        mConnectPanel.Connect(NetAction.GET_NET_FRIEND_DATA, GNID_GET_NET_FRIEND_DATA, NCDCallback_GET_NET_FRIEND_DATA);
    }

    /// <summary>
    /// Changes only the first entry with that uid; an unknown uid changes nothing but still redraws
    /// the tab and badge.
    /// </summary>
    public void UpdateMyFriendCacheData(long char_uid, FriendState newState)
    {
        for (int i = 0; i < mListMyFriendsInfo.Count; i++)
        {
            if (mListMyFriendsInfo[i].mChar_uid == char_uid)
            {
                mListMyFriendsInfo[i].mState = newState;
                break;
            }
        }
        InitPanel(mCurPanelTag);
        UpdateFriendRequestHintNum();
    }

    /// <summary>
    /// Appends without checking for an existing uid, so the same friend can appear twice.
    /// </summary>
    public void AddMyFriendCacheData(FriendSimpleInfo info)
    {
        mListMyFriendsInfo.Add(info);
        InitPanel(mCurPanelTag);
        UpdateFriendRequestHintNum();
    }

    /// <summary>
    /// Removes only the first entry with that uid, then redraws the current tab and the badge.
    /// </summary>
    public void DeleteFriendCacheData(long char_uid)
    {
        for (int i = 0; i < mListMyFriendsInfo.Count; i++)
        {
            if (mListMyFriendsInfo[i].mChar_uid == char_uid)
            {
                mListMyFriendsInfo.RemoveAt(i);
                break;
            }
        }
        InitPanel(mCurPanelTag);
        UpdateFriendRequestHintNum();
    }

    /// <summary>
    /// The badge shows the number of incoming requests, that is, entries in the
    /// OPPOSITE_FRD_REQUEST_SENDED state, and is hidden at 0.
    /// </summary>
    private void UpdateFriendRequestHintNum()
    {
        int count = 0;
        for (int i = 0; i < mListMyFriendsInfo.Count; i++)
        {
            if (mListMyFriendsInfo[i].mState == FriendState.OPPOSITE_FRD_REQUEST_SENDED)
            {
                count++;
            }
        }
        if (count > 0)
        {
            mGO_FriendRequestHint.SetActive(true);
            mGO_FriendRequestHint.GetComponentInChildren<UILabel>().text = "" + count;
        }
        else
        {
            mGO_FriendRequestHint.SetActive(false);
        }
    }
    /// <summary>
    /// The integer value of each member is sent as the request type and read back from the reply,
    /// so member order determines the values sent.
    /// </summary>
    public enum FriendNetRequestType
    {
        SEND_FRINED_REQUEST,
        ACCEPT_FRIEND_REQUEST,
        CANCLE_FRIEND_REQUEST,
        REFUSE_FRIEND_REQUEST,
        SET_FRIEND_TO_BLACK_LIST,
        SET_FRIEND_OUT_BLACK_LIST,
        DELETE_FRIEND,
        ACCEPET_ALL,
        REFUSE_ALL
    }
    /// <summary>
    /// Holds the bulk action chosen by the last accept/refuse-all click, for
    /// GNID_ALL_FRIEND_REQUEST to read.
    /// </summary>
    private FriendNetRequestType mConFriendNetRequestType;
    private void BtnCallback_AccpetAll(GameObject obj)
    {
        mConFriendNetRequestType = FriendNetRequestType.ACCEPET_ALL;
        mConnectPanel.Connect(NetAction.FRIEND_NET_REQUEST, GNID_ALL_FRIEND_REQUEST, NCDCallback_ALL_FRIEND_REQUEST);
    }
    private void BtnCallback_RefuseAll(GameObject obj)
    {
        mConFriendNetRequestType = FriendNetRequestType.REFUSE_ALL;
        mConnectPanel.Connect(NetAction.FRIEND_NET_REQUEST, GNID_ALL_FRIEND_REQUEST, NCDCallback_ALL_FRIEND_REQUEST);
    }

    private string GNID_ALL_FRIEND_REQUEST()
    {
        SimpleJSON.JSONClass node = new SimpleJSON.JSONClass();
        node["type"].AsInt = (int)mConFriendNetRequestType;
        // Bulk actions name no single target, so the opposite uid is sent as 0.
        node["opposite_char_uid"].AsLong = 0;
        return node.ToJsonString();
    }

    private void NCDCallback_ALL_FRIEND_REQUEST(JsonData jsonData)
    {
        // The action comes from the reply's type field, not from mConFriendNetRequestType.
        FriendNetRequestType type = (FriendNetRequestType)jsonData["type"].toInt();
        switch (type)
        {
            case FriendNetRequestType.ACCEPET_ALL:
                for (int i = 0; i < mListMyFriendsInfo.Count; i++)
                {
                    if (mListMyFriendsInfo[i].mState == FriendState.OPPOSITE_FRD_REQUEST_SENDED)
                    {
                        mListMyFriendsInfo[i].mState = FriendState.IS_FRIEND;
                    }
                }
                break;

            case FriendNetRequestType.REFUSE_ALL:
                for (int i = 0; i < mListMyFriendsInfo.Count; i++)
                {
                    // Removing shifts the next entry down to index i, so i-- makes the loop check
                    // that index again.
                    if (mListMyFriendsInfo[i].mState == FriendState.OPPOSITE_FRD_REQUEST_SENDED)
                    {
                        mListMyFriendsInfo.RemoveAt(i);
                        i--;
                    }
                }
                break;
            default:
                break;
        }
        ValvaVio_Caches.sInitCacheData(jsonData);
        InitPanel(mCurPanelTag);
        UpdateFriendRequestHintNum();
        // After either bulk action, the badge is hidden even if UpdateFriendRequestHintNum has
        // just shown it.
        if (type == FriendNetRequestType.REFUSE_ALL || type == FriendNetRequestType.ACCEPET_ALL)
        {
            mGO_FriendRequestHint.SetActive(false);
        }
    }
}
