/*
 * Holds one battle's id, both players' data and each side's bet rate; SKBattlePair displays it and
 * updates the rates in place. The shorter constructor sets both rates to 1, which the rate labels
 * show as 1.00.
 */
using UnityEngine;

public class SKBattlePairData {

    public int battle_id;
    public SKPlayerInfoData player_left;
    public SKPlayerInfoData player_right;

    public float betRate_left;
    public float betRate_right;

    public SKBattlePairData(int battle_id, SKPlayerInfoData player_left, SKPlayerInfoData player_right, float betRate_left, float betRate_right)
    {
        this.battle_id = battle_id;
        this.player_left = player_left;
        this.player_right = player_right;
        this.betRate_left = betRate_left;
        this.betRate_right = betRate_right;
    }

    public SKBattlePairData(int battle_id, SKPlayerInfoData player_left, SKPlayerInfoData player_right) : this (battle_id, player_left, player_right, 1f, 1f){
    }
}
