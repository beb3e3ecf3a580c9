/*
 * Shows one match battle as two player panels, each with a bet button and a bet rate label. Init
 * stores the pair data, fills both player views, hooks the buttons and writes the rates;
 * UpdateBetRate later replaces both rates and rewrites the labels. A bet click opens the shared
 * bet panel with the battle id, the chosen player, that side's rate and a side flag.
 */
using UnityEngine;

public class SKBattlePair : MonoBehaviour {

    /// <summary>
    /// Set by Init; UpdateBetRate and the bet buttons read it, so they need Init first.
    /// </summary>
    [HideInInspector]
    public SKBattlePairData data;

    public SKPlayerInfo player_left;
    public UIButton btnBet_left;
    public UILabel labelRate_left;

    public SKPlayerInfo player_right;
    public UIButton btnBet_right;
    public UILabel labelRate_right;

    public UILabel[] labelMulLanguageArr;
    public void InitMulLanguage()
    {
        KMulLanguage.sSetLabelText(labelMulLanguageArr, "S_MATCH_BATTLE_BET", "S_MATCH_BATTLE_BET");
    }

    public void Init(SKBattlePairData data)
    {
        this.data = data;

        player_left.Init(data.player_left);
        player_right.Init(data.player_right);

        UIEventListener.Get(btnBet_left.gameObject).onClick = this.BtnEventBetLeft;
        UIEventListener.Get(btnBet_right.gameObject).onClick = this.BtnEventBetRight;

        InitBetRate();
        InitMulLanguage();
    }

    public void InitBetRate()
    {
        // Rates print with two decimals after the localized prefix, so 1.5 shows as 1.50.
        labelRate_left.text = KMulLanguage.sGetText("S_MATCH_BATTLE_BET_RATE") + data.betRate_left.ToString("0.00");
        labelRate_right.text = KMulLanguage.sGetText("S_MATCH_BATTLE_BET_RATE") + data.betRate_right.ToString("0.00");
    }

    /// <summary>
    /// betArr must have at least two entries: index 0 is the left rate and index 1 the right.
    /// </summary>
    public void UpdateBetRate(float[] betArr)
    {
        data.betRate_left = betArr[0];
        data.betRate_right = betArr[1];
        InitBetRate();
    }

    public void BtnEventBetLeft(GameObject gObj)
    {
        // Side flag 1 marks the left player; the right button passes 0.
        SKMatchManager.GetInst().matchBetInfo.OpenPanel(data.battle_id, data.player_left, data.betRate_left, 1);
    }

    public void BtnEventBetRight(GameObject gObj)
    {
        SKMatchManager.GetInst().matchBetInfo.OpenPanel(data.battle_id, data.player_right, data.betRate_right, 0);
    }
}
