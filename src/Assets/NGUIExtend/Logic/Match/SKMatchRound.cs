/*
 * Shows the current match round: its title, up to eight battle rows in a scrolling panel, and
 * buttons whose click handlers the caller supplies. Init builds the rows once from a template and
 * then, on every call, fills them from the cached round pairs and hides the unused ones.
 * UpdateMatchBet refreshes each filled row's bet rates from the cache, so Init must have run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class SKMatchRound : MonoBehaviour, KSubPanelBase
{
    /// <summary>
    /// Vertical gap between rows: row i sits at y = -150 * i, so row 3 is at -450.
    /// </summary>
    public const float battlePairPosY = -150f;

    public UILabel labelTitle;
    public UIButton btnClose;
    public UIButton btnSignUp;
    public UIButton btnMyBattle;
    public UIButton btnMyBet;
    public UIButton btnLastMatch;
    public UIButton btnLastRound;
    public UILabel labelTime;
    public GameObject dragPanel;
    public SKBattlePair _battlePair;

    /// <summary>
    /// Created on the first Init and reused afterwards, so rows are never instantiated twice.
    /// </summary>
    SKBattlePair[] battlePairArr;

    public UILabel[] labelMulLanguageArr;
    public void InitMulLanguage()
    {
        KMulLanguage.sSetLabelText(labelMulLanguageArr, "S_MATCH_ROUND_START_TIME", "S_MATCH_MAIN_BTN_UPDATE", "S_MATCH_MAIN_BTN_MY_BATTLE", "S_MATCH_MAIN_BTN_MY_BET", "S_MATCH_MAIN_BTN_LAST_MATCH");
    }

    public void Init(UIEventListener.VoidDelegate BtnEventUpdateData, UIEventListener.VoidDelegate BtnEventMyBattle, UIEventListener.VoidDelegate BtnEventMyBet, UIEventListener.VoidDelegate BtnEventLastMatch)
    {
        gameObject.SetActive(true);
        labelTitle.text = Sky_Caches.match.GetCurrentRoundName();
        UIEventListener.Get(btnClose.gameObject).onClick = BtnEventClose;
        UIEventListener.Get(btnMyBattle.gameObject).onClick = BtnEventMyBattle;
        UIEventListener.Get(btnMyBet.gameObject).onClick = BtnEventMyBet;
        UIEventListener.Get(btnLastMatch.gameObject).onClick = BtnEventLastMatch;

        List<SKBattlePairData> battlePairDataList = Sky_Caches.match.GetCurrentRoundPair();

        if (battlePairArr == null)
        {
            // Eight rows is a hard limit: a round with more than eight pairs throws when filling
            // index 8.
            battlePairArr = new SKBattlePair[8];
            for (int i = 0; i < battlePairArr.Length; i++)
            {
                GameObject clone = Instantiate(_battlePair.gameObject) as GameObject;
                SKBattlePair battlePair = clone.GetComponent<SKBattlePair>();
                clone.transform.parent = dragPanel.gameObject.transform;
                clone.transform.localScale = Vector3.one;
                clone.transform.localPosition = new Vector3(0, battlePairPosY * i, 0);
                battlePairArr[i] = battlePair;
            }
        }

        int k;
        // Rows are filled from index 0 in list order; k carries on into the next loop so only the
        // rows after the last pair are hidden.
        for (k = 0; k < battlePairDataList.Count; k++)
        {
            battlePairArr[k].Init(battlePairDataList[k]);
            battlePairArr[k].gameObject.SetActive(true);
        }
        for (; k < battlePairArr.Length; k++)
        {
            battlePairArr[k].gameObject.SetActive(false);
        }


        // The sign-up button runs the caller's update-data handler.
        UIEventListener.Get(btnSignUp.gameObject).onClick = BtnEventUpdateData;
        InitMulLanguage();
    }

    public void BtnEventClose(GameObject gObj)
    {
        gameObject.SetActive(false);
    }

    public void UpdateMatchBet()
    {
        for (int i = 0; i < battlePairArr.Length; i++)
        {
            // Rows are filled from the front, so the first row with no data ends the refresh.
            if (battlePairArr[i].data == null)
            {
                break;
            }
            // The cached entry for the battle must hold at least two rates, left then right.
            float[] betRateArr = Sky_Caches.match.GetBattleBet(battlePairArr[i].data.battle_id);
            battlePairArr[i].UpdateBetRate(betRateArr);
        }
    }

    public void OpenPanel(CommCallback closeCallback)
    {

    }

    public void ClosePanel()
    {

    }
}
