/*
 * Rotates a shared static list of scrolling notices through one KRealTimeNoticeComp.
 * AddByNoticeItem replaces the list with newly arrived messages. Update waits SET_NOTICE_DELAY
 * seconds while nothing is showing, then SetNotice shows the entry at sShowIndex if the scene, the
 * character level and the tutorial state allow it. FinishCallback counts down that entry's
 * scrolls, records the newest fully shown timestamp as read, and advances the index with
 * wraparound. The list and the index are static, so they outlive any manager instance until
 * sClear.
 */
using UnityEngine;
using System.Collections.Generic;

public class KRealTimeNoticeManager : MonoBehaviour {
	
	public const float SET_NOTICE_DELAY = 2.0f;
	
    #region public members
    public KRealTimeNoticeComp mRealTimeNoticeComp;
    #endregion  
    
    #region private members
    private static List<KRealTimeNotice> sListRealTimeNotice = new List<KRealTimeNotice>();	
	private float mShowNextDelayCount;
	private static int sShowIndex = 0;
    #endregion
    
    #region public method
    public void PauseNotice() {
    	mRealTimeNoticeComp.mIsPause = true;
    	mRealTimeNoticeComp.gameObject.SetActive(false);
    }
    
    public void ResumeNotice() {
    	mRealTimeNoticeComp.mIsPause = false;
    	
    	if(mRealTimeNoticeComp.mIsShow) {
    		mRealTimeNoticeComp.gameObject.SetActive(true);
    	}
    }
   
   public static void sClear() {
   		sListRealTimeNotice.Clear();
   }
   
   public void AddByNoticeItem(List<KZhuangbiMsgContent> zhuangbiMessages) {
 
   		// Nothing changes unless the data manager reports new messages; its counter is reset to
   		// zero at the end so the same batch is not loaded twice.
   		if(KNoticeDataManager.inst.mNewZhuangbiNum <= 0)
   			return;
   		
   		sListRealTimeNotice.Clear();
   		foreach(KZhuangbiMsgContent itr in zhuangbiMessages) {
   			//剔除重复的
   			bool isAllowedToAdd = true;
   			// The duplicate check compares timestamps only, so of two messages with the same
   			// timestamp only the first is kept.
   			for(int i=0; i<sListRealTimeNotice.Count; i++) {
   				if(itr.mDateTS == sListRealTimeNotice[i].mDateTS) {
   					isAllowedToAdd = false;
   					break;
   				}
   			}
   			
   			if(isAllowedToAdd) {
   				KRealTimeNotice realTimeNotice = new KRealTimeNotice();
	   			realTimeNotice.mDateTS = itr.mDateTS;
	   			realTimeNotice.mScrollTime = 1;
	   			realTimeNotice.mText = itr.mMessage;
	   			sListRealTimeNotice.Add(realTimeNotice);				
   			}
   		}
   		
   		KNoticeDataManager.inst.mNewZhuangbiNum = 0;
   }
   
    
    #endregion
    private static bool CheckInAllowScene() {
    	XS_Scene[] allowedScene = new XS_Scene[] {XS_Scene.GAME_MAIN, XS_Scene.STAGE};
    	for(int i=0; i<allowedScene.Length; i++) {
    		if(Application.loadedLevelName.CompareTo(KGameDefine.XS_SceneString[(int)allowedScene[i]]) == 0) {
    			return true;
    		}
    	}
    	return false;
    }
    
    public void SetNotice() {
    	// The delay counter restarts on every call, even when a check below blocks the notice, so
    	// Update tries again after another 2 seconds.
    	mShowNextDelayCount = 0;	
    	
    	if(!CheckInAllowScene())
    		return;
    	
    	if(ValvaVio_Caches.sCharData.mLevel < 7)
			return;
    	bool isTeachActive = KCoreManager.inst.mConnectPanel != null && KCoreManager.inst.mConnectPanel.mNewbieTeachManager.gameObject.activeSelf;
    	if(isTeachActive)
    		return;

    	// Wraps the index to 0 when the list has shrunk since the last notice was shown.
    	if(sShowIndex >= sListRealTimeNotice.Count)
	    	sShowIndex = 0;
	    
	    int tempScrollTime = sListRealTimeNotice[sShowIndex].mScrollTime;
	    
		if(tempScrollTime > 0) {
						
			string text = sListRealTimeNotice[sShowIndex].mText;
			
			mRealTimeNoticeComp.ShowText(text, new CommCallback(FinishCallback));
		}
    }
    
    
    /// <summary>
    /// 显示结束回调
    /// </summary>
    private void FinishCallback() {
		
		if(sListRealTimeNotice != null) {
			if(sShowIndex < 0 || sShowIndex >= sListRealTimeNotice.Count) {
				return;
			}
		}

		try{
			sListRealTimeNotice[sShowIndex].mScrollTime --;
			if(sListRealTimeNotice[sShowIndex].mScrollTime == 0) {
				// mReadedZhuangbiTS only moves forward: 0 counts as unset and accepts any
				// timestamp, and after that only a newer timestamp replaces it.
				if(KNoticeDataManager.inst.mReadedZhuangbiTS == 0) {
					KNoticeDataManager.inst.mReadedZhuangbiTS = sListRealTimeNotice[sShowIndex].mDateTS;
				} else {
					if(sListRealTimeNotice[sShowIndex].mDateTS > KNoticeDataManager.inst.mReadedZhuangbiTS) {
						KNoticeDataManager.inst.mReadedZhuangbiTS = sListRealTimeNotice[sShowIndex].mDateTS;
					}
				}
			}		
			
			sShowIndex ++;
			
			if(sShowIndex >= sListRealTimeNotice.Count)
				sShowIndex = 0;
		}catch (System.Exception e) 
		{
			Debug.LogError(e.ToString());
		}
		
    }
    
    void Update() {
		if(sListRealTimeNotice.Count > 0 && !mRealTimeNoticeComp.mIsShow) {
			mShowNextDelayCount += Time.deltaTime;
			if(mShowNextDelayCount >= SET_NOTICE_DELAY) {
				SetNotice();
			}
		} 
    }
    
    #region private class
    private class KRealTimeNotice {
    	public int mDateTS;
    	public int mScrollTime;
    	public string mText;
    }
    #endregion
}
