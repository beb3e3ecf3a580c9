/*
 * Fills one ranking row with its rank, name and level text, and shows the head icon as a HERO
 * inventory icon of the given id.
 */
using UnityEngine;

public class KRankUnit : MonoBehaviour {

    public KIconTextureSprite mHeadIcon;
    public UILabel mLabel_Rank;
    public UILabel mLabel_Name;
    public UILabel mLabel_Level;

    public void SetData(string rank, string name, string level, int headIcon)
    {
        mLabel_Rank.text = rank;
        mLabel_Name.text = name;
        mLabel_Level.text = level;

        mHeadIcon.Init(KGameDefine.InventoryType.HERO, headIcon);
    }
   
}
