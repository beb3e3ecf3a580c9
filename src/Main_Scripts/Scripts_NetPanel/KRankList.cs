/*
 * Fills a scrolling ranking list from server JSON, reusing the KRankUnit rows under mGrid. Open
 * does nothing unless rank_data is present. Otherwise it sets the title, hides every row, then
 * shows and fills one row per entry and highlights the current player's row. Finally it asks the
 * grid and the drag panel to lay out again.
 */
using UnityEngine;
using LitJson;

public class KRankList : MonoBehaviour {

    public UILabel mLabel_Title;
    public UIButton mButton_Close;
    public UIDraggablePanel mDragPanel;
    public UIGrid mGrid;

    KRankUnit[] mRankUnitList;

    void Start()
    {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
    }

    public void Open(JsonData jsonData)
    {
        if(jsonData.Contains("rank_data"))
        {
            gameObject.SetActive(true);

            mLabel_Title.text = jsonData["rank_title"].toString();

            // Rows are gathered on the first Open and reused afterwards; rank_data must not have
            // more entries than there are rows.
            if(mRankUnitList == null)
            {
                mRankUnitList = mGrid.GetComponentsInChildren<KRankUnit>();
            }

            for(int i = 0; i < mRankUnitList.Length; i++)
            {
                mRankUnitList[i].gameObject.SetActive(false);
            }

            int len = jsonData["rank_data"].Count;

            for(int i = 0; i < len; i++)
            {
                mRankUnitList[i].gameObject.SetActive(true);

                string name = jsonData["rank_data"][i]["name"].toString();

                mRankUnitList[i].SetData(
                    jsonData["rank_data"][i]["rank"].toString(),
                    name,
                    jsonData["rank_data"][i]["level"].toString(),
                    jsonData["rank_data"][i]["icon"].toInt()
                    );

                // The player's row is matched by char_uid against the logged-in character when the
                // entry has one. Otherwise it falls back to an exact, case-sensitive comparison of
                // the name with the nickname, and the match replaces the plain name from SetData
                // with a coloured one.
                string str_char_uid = "char_uid";
                if(jsonData["rank_data"][i].Contains(str_char_uid))
                {
                    long char_uid = jsonData["rank_data"][i][str_char_uid].toLong();
                    if(ValvaVio_Caches.sLoginCharInfo.char_uid == char_uid)
                    {
                        mRankUnitList[i].mLabel_Name.text = "[ffff00]" + name + "[-]";
                    }
                }
                else
                {
                    if (name.CompareTo(ValvaVio_Caches.sKCharInfo.mNickName) == 0)
                    {
                        mRankUnitList[i].mLabel_Name.text = "[ffff00]" + name + "[-]";
                    }
                }
            }

            // After the rows change, the grid is repositioned, the drag panel scrolls back to its
            // start, and the panel refreshes.
            mGrid.repositionNow = true;
            mDragPanel.ResetPosition();
            mDragPanel.panel.Refresh();
        }
    }

    void BtnCallback_Close(GameObject go)
    {
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
