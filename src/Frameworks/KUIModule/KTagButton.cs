/*
 * Switches an NGUI tab button between selected and unselected looks. It changes the first child
 * sprite's name, tint and height, and moves and recolors the first child label.
 */
using UnityEngine;

public class KTagButton : MonoBehaviour 
{
        
    private UISprite mSprite;
    private UILabel mLabel;


    
    private void Init()
    {
        // Caches the components and the sprite's starting y-scale on first use; only mSprite is
        // checked, so the cache is filled once.
        if (mSprite == null)
        {
            mSprite = GetComponentInChildren<UISprite>();
            mLabel = GetComponentInChildren<UILabel>();

            defaultScaleY = mSprite.transform.localScale.y;
        }
    }

    float defaultScaleY = 0; //cache
    public void SetSelect(bool flag)
    {
        Init();
        // MakePixelPerfect runs before the y-scale is set, so the fixed heights 50 and 46 below
        // override its height while the width stays pixel-perfect.
        mSprite.MakePixelPerfect();
        if (flag)
        {
            mSprite.spriteName = "63";
            mLabel.transform.localPosition = new Vector3(0, -4f, -10);;
            mLabel.color = new Color(1, 1, 1,1);;
            mSprite.transform.localScale = KUtil.sResetVectorY(mSprite.transform.localScale, 50);
        }
        else
        {
            mSprite.spriteName ="60";
            mLabel.transform.localPosition = new Vector3(0, -6f, -10);;
            mLabel.color = KGameDefine.sColor_Button_UnEnable;;

            mSprite.transform.localScale = KUtil.sResetVectorY(mSprite.transform.localScale, 46);
        }
    }


    /// <summary>
    /// Uses the caller's sprite name and the cached starting height: selected restores it and
    /// unselected shrinks it by 4, e.g. 50 becomes 46; the sprite is tinted along with the label.
    /// </summary>
    public void SetSelect(bool flag, string sprName)
    {
        Init();
        mSprite.spriteName = sprName;;
        if (flag)
        {
            mLabel.transform.localPosition = new Vector3(0, -4f, -10);;

            Color color = new Color(1,1,1,1);
            mLabel.color = color;
            mSprite.color = color;
            mSprite.transform.localScale = KUtil.sResetVectorY(mSprite.transform.localScale, defaultScaleY);
        }
        else
        {
            mLabel.transform.localPosition = new Vector3(0, -6f, -10);;
            Color color = KGameDefine.sColor_Button_UnEnable;
            mLabel.color = color;
            mSprite.color = color;

            mSprite.transform.localScale = KUtil.sResetVectorY(mSprite.transform.localScale, defaultScaleY - 4);
        }
    }
}
