/*
 * One hero slot that Init shows with the hero's icon and localized name, and Reset hides;
 * SKMatchUserInfo fills or blanks its fixed slots this way.
 */
using UnityEngine;

public class SKHeroInfo : MonoBehaviour {

    public KIconTextureSprite heroHead;
    public UILabel labelName;
    public UILabel labelFight;

	public void Init (int hero_id) {
        gameObject.SetActive(true);
        heroHead.Init(KGameDefine.InventoryType.HERO, hero_id);
        labelName.text = KMulLanguage.sGetHeroName(hero_id);
    }

    public void Reset()
    {
        gameObject.SetActive(false);
    }
}
