/*
 * Fills a fight label and a row of hero slots from a JSON object with fight and hero_list fields.
 */
using UnityEngine;
using System;
using LitJson;

public class SKMatchUserInfo : MonoBehaviour {

    public UILabel labelFight;

    public SKHeroInfo[] heroArr;

	public void Init (JsonData json) {
        labelFight.text = String.Empty + json["fight"].toInt();

        int i = 0;
        // Heroes fill slots in order and the rest are hidden: 3 heroes in 5 slots show slots 0 to
        // 2 and reset 3 and 4; more heroes than slots throws.
        for (int j = json["hero_list"].Count; i < j; i++) {
            heroArr[i].Init(json["hero_list"][i].toInt());
        }
        for (; i < heroArr.Length; i++) {
            heroArr[i].Reset();
        }
    }
}
