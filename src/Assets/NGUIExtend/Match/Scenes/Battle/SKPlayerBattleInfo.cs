/*
 * Fills a player's battle card from JSON: level, name, fight strength and a row of hero grids, and
 * records whether the player is an NPC with its seed or a real character uid. With a show limit,
 * heroes beyond it appear as empty grids covered by copies of the heroHead sprite; those copies
 * are kept in tmpList and destroyed by Reset at the start of the next Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class SKPlayerBattleInfo : MonoBehaviour {

    public UILabel labelLevel;
    public UILabel labelName;
    public UILabel labelFight;
    public UISprite heroHead;
    private List<GameObject> tmpList;

    public InventoryGrid[] heroGrid;

    public SKPlayerBattleInfoData infoData;

    public void Init(JsonData json)
    {
        // -1 means no limit, so every hero is shown.
        Init(json, -1);
    }

	public void Init (JsonData json, int showNum) {
        // Removes placeholder copies left by the previous Init.
        Reset();

        bool is_npc = false;
        long seed = -1;
        long char_uid = -1;
        // An NPC entry must carry seed; otherwise char_uid is read when present, and any value not
        // found stays -1.
        if (json.Contains("is_npc") && json["is_npc"].toBool()) {
            is_npc = true;
            seed = json["seed"].toLong();
        }
        else if (json.Contains("char_uid")) {
            char_uid = json["char_uid"].toLong();
        }
        infoData = new SKPlayerBattleInfoData(char_uid, is_npc, seed);

        // The level shows one higher than the JSON value, so char_level 0 appears as Lv1.
        labelLevel.text = KGameDefine.LABEL_COLOR_YELLOW + "Lv" + (json["char_level"].toInt() + 1);
        labelName.text = json["char_name"].toString();
        labelFight.text = KGameDefine.LABEL_COLOR_YELLOW + json["battle_strength"].toInt();


        int i = 0;
        // Example with 6 grids, 5 heroes and showNum 3: grids 0 to 2 show heroes, 3 and 4 are
        // empty with a head copy, and 5 is empty; more heroes than grids throws.
        if (showNum == -1 || json["hero_list"].Count <= showNum) {
            for (; i < json["hero_list"].Count; i++) {
                JsonData tmp_json = json["hero_list"][i];
                InventoryHero inventoryHero = new InventoryHero(tmp_json["hero_id"].toInt(), tmp_json["hero_level"].toInt(), tmp_json["hero_grade"].toInt());
                heroGrid[i].SetInventoryData(inventoryHero);
            }
        }
        else {
            tmpList = new List<GameObject>();
            for (; i < showNum; i++) {
                JsonData tmp_json = json["hero_list"][i];
                InventoryHero inventoryHero = new InventoryHero(tmp_json["hero_id"].toInt(), tmp_json["hero_level"].toInt(), tmp_json["hero_grade"].toInt());
                heroGrid[i].SetInventoryData(inventoryHero);
            }
            for (; i < json["hero_list"].Count; i++) {
                heroGrid[i].SetInventoryData(KGameDefine.InventoryType.NONE, 0);
                // The copy becomes a child of the grid, so it moves with it, and stays tracked for
                // Reset.
                GameObject clone = (GameObject)Instantiate(heroHead.gameObject);
                clone.SetActive(true);
                clone.transform.parent = heroGrid[i].gameObject.transform;
                clone.transform.localScale = new Vector3(80, 80, 1);
                clone.transform.localPosition = Vector3.zero;
                tmpList.Add(clone);
            }
        }
        // i continues from whichever branch ran, so only grids past the last hero are cleared.
        for (; i < heroGrid.Length; i++)
        {
            heroGrid[i].SetInventoryData(KGameDefine.InventoryType.NONE, 0);
        }
    }

    public void Reset() {
        if (tmpList != null) {
            for (int i = 0; i < tmpList.Count; i++) {
                Destroy(tmpList[i]);
            }
            tmpList = null;
        }
    }
}
