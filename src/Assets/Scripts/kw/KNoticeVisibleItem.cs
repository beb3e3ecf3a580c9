/*
 * Fills one notice row: the title and content go into labels, while the date label and the text
 * frame are hidden.
 */
using UnityEngine;

public class KNoticeVisibleItem : MonoBehaviour {
	public UILabel mLabel_Date;
	public UILabel mLabel_Title;
	public UILabel mLabel_Desc;
	public UISprite mSpriteTextFrame;
	
	
	public void Init(NoticeItem noticeItem) {
		string date = KDateUtil.sGetKFormatedDateByTS(noticeItem.mDateTS);
		mLabel_Date.gameObject.SetActive(false);
		mLabel_Title.text = noticeItem.mTitle;
		mLabel_Desc.text = noticeItem.mContent;
		
		// For example, three lines at a label Y scale of 20 give a frame height of 3 * 20 * 1.42 =
		// 85.2.
		float mSpriteFrameHeight = mLabel_Desc.text.Split('\n').Length 
									* this.mLabel_Desc.transform.localScale.y * 1.42f;
		
		mSpriteTextFrame.gameObject.SetActive(false);
		mSpriteTextFrame.transform.localScale = KUtil.sResetVectorY(mSpriteTextFrame.transform.localScale, mSpriteFrameHeight);
	}
	
}
