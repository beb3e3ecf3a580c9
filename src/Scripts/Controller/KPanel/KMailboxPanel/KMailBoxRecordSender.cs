/*
 * Row for one mailbox record. Init shows the sender's name, formats the date once and starts
 * unselected. Clicking selects the row: the panel unselects every row, stores this record as the
 * current one, shows the replay button only for Battle_Replay mail, and fills in the message
 * content, date and title labels.
 */
using UnityEngine;

public class KMailBoxRecordSender : MonoBehaviour
{
	public UISprite   mSprSelect;
	public UILabel    mLabelName;
	public UILabel mLabel_Date;

	KMailBoxPanel.MailBoxRecord mMailBoxRecord;
	public KMailBoxPanel mMailBoxPanel;


	string mDate;
	public void Init ( KMailBoxPanel.MailBoxRecord recrod , KMailBoxPanel mailBoxPanel )
	{	
		mMailBoxRecord = recrod;
		mMailBoxPanel = mailBoxPanel;
		mLabelName.text = recrod.mSenderName;

		UIEventListener.Get ( this.gameObject ).onClick = ClickProc;

		// The date is formatted once here and used again on each selection.
		mDate = KDateUtil.sGetKFormatedDateByTS ( recrod.mDateTS );

		SetSelect ( false );
	}

	void ClickProc ( GameObject obj )
	{
		SetSelect ( true );

	}

	public void SetSelect ( bool flag)
	{
		if ( flag )
		{
			// The panel unselects all rows before this row sets its own selected sprite, so this
			// row's highlight is set last.
			mMailBoxPanel.UnSelectAllBoxSender ();
			mMailBoxPanel.mNowBoxRecord = mMailBoxRecord;
			if ( mMailBoxRecord.mKind == KMailBoxPanel.MailKind.Battle_Replay )
			{
				mMailBoxPanel.mButton_PlayReplay.gameObject.SetActive ( true );
			}
			else
			{
				mMailBoxPanel.mButton_PlayReplay.gameObject.SetActive ( false );
			}
			mSprSelect.spriteName = "105";
			mMailBoxPanel.mLabel_MessageContent.text = mMailBoxRecord.mMessage;
			mMailBoxPanel.mLabel_MessageDate.text = mDate;
			mMailBoxPanel.mLabel_MessageTitle.text = mMailBoxRecord.mSenderName;
		}
		else
		{
			mSprSelect.spriteName = "106";
		}
	}
}
