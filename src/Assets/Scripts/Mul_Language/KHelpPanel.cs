/*
 * Builds and shows a help panel: a list of clickable entries whose text appears in a separate
 * label. OpenPanel clones a template entry once per help title on the first open only, then reuses
 * those entries. A click on an entry routes to ClickHelpContent, which shows that entry's text and
 * gives only that entry sprite "105", the others "106". The close button just deactivates the
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class KHelpPanel : MonoBehaviour
{
	public KHelpContent		mHelpContentBase;
	public UIButton 		mButton_Close;
	public UIDraggablePanel	mDragPanel;
	public UITable			mTable;
	public UIDraggablePanel	mDragPanelForText;
	public UILabel			mLabel_Content;
	private List<KHelpContent> mHelpContents;

	void Awake ()
	{
		UIEventListener.Get (mButton_Close.gameObject).onClick = BtnCallback_Close;
	}

	public void OpenPanel ()
	{
		gameObject.SetActive (true);
		transform.FindChild("Anchor").FindChild("Title").FindChild("Label_Text").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_HELP");
		mDragPanel.ResetPosition ();
		// The template is made active so its clones start active, then hidden again once cloning
		// is done.
		mHelpContentBase.gameObject.SetActive(true);
		// Entries are built once; if there are no titles, nothing is built and a later open tries
		// again.
		if(mHelpContents == null && KMulLanguageData.helpTitle.Count > 0)
		{
			int count = KMulLanguageData.helpTitle.Count;
			mHelpContents = new List<KHelpContent>();
			for(int i = 0; i < count ; ++i)
			{
				GameObject tmpGameObj = GameObject.Instantiate(mHelpContentBase.gameObject) as GameObject;
				tmpGameObj.transform.parent = mTable.transform;
				// Reparenting keeps the world transform, so position and scale are reset to local
				// defaults.
				tmpGameObj.transform.localPosition = Vector3.zero;
				tmpGameObj.transform.localScale = new Vector3(1,1,1);
				UIEventListener.Get (tmpGameObj).onClick = ClickHelpContent;
				KHelpContent tmpHelpContent = tmpGameObj.GetComponent<KHelpContent>();
				tmpHelpContent.Init(KMulLanguage.sGetHelpTitle (i), KMulLanguage.sGetHelpContent (i));
				mHelpContents.Add(tmpHelpContent);
				// The first entry starts selected and its text is shown.
				if(i == 0)
				{
					mLabel_Content.text = tmpHelpContent.mContent;
					tmpHelpContent.GetComponentInChildren<UISprite>().spriteName = "105";
				}
				else
				{
					tmpHelpContent.GetComponentInChildren<UISprite>().spriteName = "106";
				}
			}
		}
		mHelpContentBase.gameObject.SetActive(false);
		mTable.Reposition ();
		mTable.repositionNow = true;
	}

	private void ClickHelpContent(GameObject obj)
	{
		KHelpContent tmpHelpContent = obj.GetComponent<KHelpContent>();
		mLabel_Content.text = tmpHelpContent.mContent;
		// Resets the text view's scroll position for the newly shown content.
		mDragPanelForText.ResetPosition();
		for(int i = 0; i < mHelpContents.Count; ++i)
		{
			mHelpContents[i].GetComponentInChildren<UISprite>().spriteName = "106";
		}
		// Every entry is cleared first so that only the clicked one keeps the selected sprite.
		tmpHelpContent.GetComponentInChildren<UISprite>().spriteName = "105";
	}

	private void BtnCallback_Close (GameObject obj)
	{
		gameObject.SetActive (false);
	}
}
