/*
 * Shows the list of notice items in a draggable table, rebuilding it from KNoticeDataManager each
 * time OpenPanel is called. Reset destroys the previous item clones, clones a template item once
 * per notice, initialises each clone with its notice, and asks the UITable to lay the clones out.
 * The template is hidden again after cloning.
 */
using UnityEngine;
using System.Collections.Generic;

public class KNoticePanel : MonoBehaviour
{
    public KConnectPanel mConnectPanel;

    public KNoticeVisibleItem mNoticeVisibleItemBase;

    public GameObject mTableObj;
    public UIDraggablePanel mDraggedPanel;

    List<GameObject> _mListNoticeObjs = new List<GameObject>();

	// Use this for initialization
	void Start ()
    {
	
	}

    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
    }

    public void OpenPanel()
    {
        this.gameObject.SetActive(true);

        Reset();
    }

    void Reset()
    {
        this.mNoticeVisibleItemBase.gameObject.SetActive(true);

        for (int i = 0; i < _mListNoticeObjs.Count; i++)
        {
            // Each clone is detached before Destroy because Unity destroys objects only at the end
            // of the frame, and the table must not lay out old items alongside new ones.
            _mListNoticeObjs[i].gameObject.transform.parent = null;
            GameObject.Destroy(_mListNoticeObjs[i]);
        }
        this._mListNoticeObjs.Clear();

        mDraggedPanel.ResetPosition();

        // An empty list leaves the table with no items.
        List<NoticeItem> _mListNotice = KNoticeDataManager.inst.GetDetailNoticeItem();

        for (int i = 0; i < _mListNotice.Count; i++)
        {
            GameObject giftObj = (GameObject)GameObject.Instantiate(this.mNoticeVisibleItemBase.gameObject, Vector3.zero, Quaternion.identity);
            giftObj.SetActive(true);

            KNoticeVisibleItem kGiftItemScript = giftObj.GetComponent<KNoticeVisibleItem>();

            kGiftItemScript.Init(_mListNotice[i]);

            giftObj.transform.parent = mTableObj.transform;
            _mListNoticeObjs.Add(giftObj);

            giftObj.transform.localScale = Vector3.one;
            giftObj.transform.localPosition = Vector3.one;

            // Only the first item has its Tween child switched on.
            if (i == 0)
            {
                kGiftItemScript.transform.FindChild("Tween").gameObject.SetActive(true);
            }
        }
        // The table repositions the new children, overriding the placeholder localPosition set
        // above.
        mTableObj.GetComponent<UITable>().repositionNow = true;

        this.mNoticeVisibleItemBase.gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update ()
    {
	
	}
}
