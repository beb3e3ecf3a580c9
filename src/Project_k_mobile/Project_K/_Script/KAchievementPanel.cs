/*
 * Requests achievement progress through mConnectPanel and fills the list only when the reply
 * arrives, merging server counts with static definitions from KGameData. The reply shows the panel
 * and rebuilds the grid. InitPanel orders entries as claimable, then in progress sorted by
 * priority, then taken, and clones mAchievementCompBase for each entry not yet taken. Closing runs
 * the stored callback, empties the list and hides the panel, so each OpenPanel starts from fresh
 * server data.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

public class KAchievementPanel : MonoBehaviour , KSubPanelBase
{
	public KConnectPanel mConnectPanel;
	public UIButton mButton_Close;
	public UIGrid mUIGrid;	
	public UIDraggablePanel mDragPanel;
	public GameObject mAwardBaseObj;
	public KMainSceneManager mMainSceneManager;
	public KAchievementComp mAchievementCompBase;

	/// <summary>
	/// Set by OpenPanel and run on every close; when null, closing only clears and hides.
	/// </summary>
	private CommCallback mCloseCallback;
	public enum USER_ACHIVEMENT 
	{
		PASS_STAGE_1 ,
		PASS_STAGE_2 ,
		PASS_STAGE_3 ,
		PASS_STAGE_4 ,
		PASS_STAGE_5 ,
		PASS_STAGE_6 ,
		PASS_STAGE_7 ,
		PASS_STAGE_8 ,
		PASS_STAGE_9 ,
		PASS_STAGE_10 ,
		PASS_STAGE_11 ,
		PASS_HARD_STAGE_1 ,
		PASS_HARD_STAGE_2 ,
		PASS_HARD_STAGE_3 ,
		PASS_HARD_STAGE_4 ,
		PASS_HARD_STAGE_5 ,
		PASS_HARD_STAGE_6 ,
		PASS_HARD_STAGE_7 ,
		PASS_HARD_STAGE_8 ,
		PASS_HARD_STAGE_9 ,
		PASS_HARD_STAGE_10 ,
		PASS_HARD_STAGE_11 ,
		BUY_10_LV_WEAPON_IN_BLACKMARKET ,
		ONE_HERO_WEAR_8_PURPLE_EQUIP_10LV ,
		ONE_HERO_WEAR_8_PLUS_10_EQUIP ,
		TWO_HERO_EQUIPED_5_SKILL ,
		TWO_HERO_WEAR_8_PURPLE_EQUIP_20LV ,
		TWO_HERO_WEAR_8_PLUS_10_EQUIP_20LV ,
		ONE_HERO_LEVEL_PLUS_TO_2 ,
		RESET_SKILL_TWICE ,
		RESET_EQUIP_10_30LV ,
		ONE_HERO_EQUIP_8_SETEQUIP ,
		THREE_HERO_WEAR_8_PURPLE_EQUIP_30LV ,
		ONE_HERO_WEAR_8_EQUIP_AND_HAVE_GEM,
		AOYI2_2,
		AOYI3_2,
		AOYI4_3,
		AOYI5_4,
		AOYI5_5,
		TWO_HERO_WEAR_BLUE_OR_ABOVE_PET ,
		PET_HAVE_3_SKILL ,
		HAVE_PLUS_3_PET,
		HAVE_PLUS_4_PET,
	}
	/// <summary>
	/// 定义成员转换容器
	/// </summary>
	public class AchievementContent
	{
        public int mTypeID;
        public bool mTaked;
        public int mMaxCount;
        public int mCount;
        public string mAwardData;
        public string mName;
        public int mIconID;
        public int mPriority;

        /// <summary>
        /// Claimable once progress reaches the target, e.g. count 5 with max 5; InitPanel only asks
        /// this of entries not yet taken.
        /// </summary>
        public bool IsAllowTake()
        {
            return mCount >= mMaxCount;
        }
	}
	private List<AchievementContent> mListAchievementContent = new List<AchievementContent>();
	
	public void OpenPanel(CommCallback closeCallback)
	{
		//先发出调用成就数据的请求
		mConnectPanel.Connect(NetAction.GET_ACHIEVEMENT_DATA,null,NCDCallback_GetAchievementData);
		mCloseCallback = closeCallback;
	}
	
	public void ClosePanel()
	{
		BtnCallback_Close(null);
	}
	
	private void Awake()
	{
		UIEventListener.Get(mButton_Close.gameObject).onClick    	   = BtnCallback_Close;
	}
	
	private void InitPanel()
	{
		// Rows are detached before Destroy because Destroy takes effect at frame end; detached,
		// they are left out of the Reposition below.
		mDragPanel.ResetPosition();
		KAchievementComp[] comps = mUIGrid.GetComponentsInChildren<KAchievementComp>();
		for(int i =0 ;i < comps.Length;i++)
		{
			comps[i].transform.parent = null;
			UnityEngine.Object.Destroy(comps[i].gameObject);
		}
		
		// The template is active only while cloning so copies start active; it is hidden again
		// after the loop.
		mAchievementCompBase.gameObject.SetActive(true);
		
		List<AchievementContent> temp1 = new List<AchievementContent>();
		List<AchievementContent> temp2 = new List<AchievementContent>();
		List<AchievementContent> temp3 = new List<AchievementContent>();
        // Three buckets: claimable first, in progress second, taken last.
        for (int i = 0; i < mListAchievementContent.Count; i++)
        {
            AchievementContent c = mListAchievementContent[i];
            if (c.mTaked)
            {
                temp3.Add(c);
            }
            else if (c.IsAllowTake())
            {
                temp1.Add(c);
            }
            else
            {
                temp2.Add(c);
            }
        }

        // Ascending priority, so priority 1 lists before 3; List.Sort is not stable, so entries
        // with equal priority may come out in any order.
        temp2.Sort(delegate(AchievementContent left, AchievementContent right)
        {
            if (left.mPriority > right.mPriority)
                return 1;
            else if (left.mPriority == right.mPriority)
                return 0;
            return -1;
        });


        // The reordered entries replace the list contents, so later index lookups follow display
        // order.
        mListAchievementContent.Clear();
        for (int i = 0; i < temp1.Count; i++)
            mListAchievementContent.Add(temp1[i]);
        for (int i = 0; i < temp2.Count; i++)
            mListAchievementContent.Add(temp2[i]);
        for (int i = 0; i < temp3.Count; i++)
            mListAchievementContent.Add(temp3[i]);

		int length = mListAchievementContent.Count;
		mAwardBaseObj.gameObject.SetActive(true);
		for(int i =0;i < length;i++)
		{
            // Taken entries stay in the list so ResetTakedFlag can still find them, but get no
            // row.
            if (mListAchievementContent[i].mTaked) continue;
			GameObject comp = UnityEngine.Object.Instantiate(mAchievementCompBase.gameObject)as GameObject;//创建NGUI对象
			comp.transform.parent = mUIGrid.transform;
			comp.transform.localScale = new Vector3(1f,1f,1f);//设置缩放大小
			comp.transform.localPosition = new Vector3(0,0,-5);
			KAchievementComp compTemp = comp.GetComponent<KAchievementComp>();
			compTemp.Init(mListAchievementContent[i]);
		}                
		mUIGrid.Reposition();
		// After all clones exist, the templates are hidden and the parent UIPanel is refreshed to
		// redraw the new rows.
		mAwardBaseObj.gameObject.SetActive(false);
		mAchievementCompBase.gameObject.SetActive(false);
		mAchievementCompBase.transform.parent.gameObject.GetComponent<UIPanel>().Refresh();
	}
	
	private void BtnCallback_Close(GameObject obj)
	{
		if(mCloseCallback != null)
		{
			mCloseCallback();
		}
		
		// Emptied so a reopened panel shows nothing stale before the next reply.
		mListAchievementContent.Clear();
		this.gameObject.SetActive(false);
	}
    private void NCDCallback_GetAchievementData(JsonData jsonData)
    {
        mListAchievementContent.Clear();
        JsonData achievementDatas = jsonData["achievement_data"];
        // Each entry's type_id indexes the static achievement table for name, icon, award and
        // priority.
        int count = achievementDatas.Count;
        for (int i = 0; i < count; i++)
        {
            AchievementContent content = new AchievementContent();
            content.mCount = achievementDatas[i]["cnt"].toInt();
            content.mMaxCount = achievementDatas[i]["max_cnt"].toInt();
            // Only the value 1 counts as taken; 0 or any other number leaves the entry claimable
            // or in progress.
            content.mTaked = achievementDatas[i]["taked_flag"].toInt() == 1 ? true : false;
            content.mTypeID = achievementDatas[i]["type_id"].toInt();

            int typeId = content.mTypeID;
            content.mName = KGameData.sJsData_AchievementData[typeId]["name"].GetString();
            content.mIconID = KGameData.sJsData_AchievementData[typeId]["icon_id"].toInt();
            content.mAwardData = KGameData.sJsData_AchievementData[typeId]["award_data"].toString();
            content.mPriority = KGameData.sJsData_AchievementData[typeId]["priority"].toInt();
            mListAchievementContent.Add(content);
        }

        // Activated before InitPanel, since GetComponentsInChildren skips inactive objects by
        // default and old rows must be found to be removed.
        this.gameObject.SetActive(true);
        InitPanel();
    }

    /// <summary>
    /// Sets the flag on every entry with this type id; it changes data only and does not rebuild
    /// existing rows.
    /// </summary>
    public void ResetTakedFlag(int id, bool flag)
    {
        for (int i = 0; i < mListAchievementContent.Count; i++)
        {
            if (mListAchievementContent[i].mTypeID == id)
                mListAchievementContent[i].mTaked = flag;
        }
    }
    public void PanelRefresh()
    {
        mDragPanel.panel.Refresh();
    }
}
