/*
 * Scrolls one line of notice text right to left across a 600-unit strip, 2 units per frame. The
 * text restarts from the right edge until it has made the requested number of passes, then the
 * notice hides and fires the completion callback. mIsPause stops both activation and movement
 * without clearing mIsShow, so the notice can resume mid-scroll.
 */
using UnityEngine;
public class KRealTimeNoticeComp : MonoBehaviour {
	public UILabel mLabel; 
	public UISprite mBackgroundBG;
	
	public const int BACKGROUND_WIDTH = 600;
	public const int TEXT_SIZE = 26;
	
	[HideInInspector] public bool mIsShow;  
	[HideInInspector] public bool mIsPause;
	private Transform mTransLabel;
	
	private int mScrollTime;
	private int mScrollCnt;
	private float mScrollSpd = 2f;  // 移动速度 

    private float mLabelBorderX;

    private CommCallback mScrollOverCallback;


    public void ShowText(string text)
    {
        ShowText(text, 1, TEXT_SIZE, null);
    }

	
	public void ShowText(string text, CommCallback callback) {
		ShowText(text, 1, TEXT_SIZE, callback);
	} 
	
	public void ShowText(string text, int scrollTime) {
		ShowText(text, scrollTime, TEXT_SIZE, null);
	} 
	
	public void ShowText(string text, int _scrollTime, int fontSize, CommCallback callback) {
		mScrollCnt = 0;
		
		if(!mIsPause)
			this.gameObject.SetActive(true);
		
		mLabel.text = text;
		mLabel.transform.localScale = new Vector3(fontSize, fontSize, fontSize);
		mScrollTime = _scrollTime;		
		
		if(mTransLabel == null)
			mTransLabel = mLabel.transform;
			
		// The label counts as fully off the strip once its x passes minus half the strip minus its
		// text width; a text 200 wide gives -(300 + 200) = -500.
		mLabelBorderX = - (BACKGROUND_WIDTH / 2 + KUtil.sGetTextWidth(mLabel)) ;
		
		this.ResetLabelPos();
		
		mIsShow = true;
		
		this.mScrollOverCallback = callback;
	}
	
	public void CloseNotice() {
		this.gameObject.SetActive(false);
		mIsShow = false;
	}
	
	void Update() {
		if(mIsShow && !mIsPause) {
			
			mTransLabel.localPosition = KUtil.sPlusVector(mTransLabel.localPosition, -mScrollSpd , 0,0);
			
			if(mTransLabel.localPosition.x < mLabelBorderX) {
				mScrollCnt ++;
				
				// A scroll count of 1 closes the notice after the first pass, and so does 0, since
				// 1 >= 0.
				if(mScrollCnt >= this.mScrollTime) {
					this.CloseNotice();	
					// 通知滚动结束
					if(mScrollOverCallback != null)
						mScrollOverCallback();
				} else {
					ResetLabelPos();
				}
			} 
		}
		
	}
	
	private void ResetLabelPos() {
		mTransLabel.localPosition = KUtil.sResetVectorX(mTransLabel.localPosition, BACKGROUND_WIDTH/2);
	}
}
