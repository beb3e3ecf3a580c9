using System.Collections.Generic;

using LitJson;

/// <summary>
/// 巅峰之战(8强赛制)的缓存
/// match_info: round, player_list[char_uid, char_name, hero_id, fight](按赛程顺序), battle_list[battle_id, left_win, replay_id](已打完的战斗)
/// match_bet: [battle_id, left_win, right_win](两侧的下注总数)
/// </summary>
public class MatchCache
{
    public bool isSignUp = false;
    public JsonData match_info = null;
    public SKMatchManager.Round currentRound = SKMatchManager.Round.None;
    public Dictionary<long, SKPlayerInfoData> playerDict = new Dictionary<long, SKPlayerInfoData>();

    List<SKPlayerInfoData> mPlayerList = new List<SKPlayerInfoData>();
    //每场战斗: -1未打, 1左侧胜, 0右侧胜
    int[] mBattleLeftWin = sNewIntArr(-1);
    int[] mBattleReplayID = sNewIntArr(-1);
    int[] mBetLeft = sNewIntArr(0);
    int[] mBetRight = sNewIntArr(0);

    static int[] sNewIntArr(int value)
    {
        int[] arr = new int[SKMatchManager.BATTLE_COUNT];
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = value;
        }
        return arr;
    }

    public void InitMatchInfo(JsonData json)
    {
        // Clear first, so keys missing from this json fall back to defaults instead of keeping the
        // previous match's data.
        ClearAll();
        match_info = json;

        if (json.Contains("round"))
        {
            currentRound = (SKMatchManager.Round)json["round"].toInt();
        }

        if (json.Contains("player_list"))
        {
            // List order is bracket order: players 0 and 1 meet in the first Top8 battle, 2 and 3
            // in the next. A duplicate char_uid stays twice in the list, but the dictionary keeps
            // only the last entry.
            JsonData players = json["player_list"];
            for (int i = 0; i < players.Count; i++)
            {
                SKPlayerInfoData data = new SKPlayerInfoData(players[i]["char_uid"].toLong(),
                                                             players[i]["char_name"].toString(),
                                                             players[i]["hero_id"].toInt(),
                                                             players[i]["fight"].toInt());
                mPlayerList.Add(data);
                playerDict[data.char_uid] = data;
            }
        }

        if (json.Contains("battle_list"))
        {
            JsonData battles = json["battle_list"];
            for (int i = 0; i < battles.Count; i++)
            {
                int battle_id = battles[i]["battle_id"].toInt();
                // Out-of-range ids are skipped so they never index past the arrays.
                if (battle_id < 0 || battle_id >= SKMatchManager.BATTLE_COUNT)
                {
                    continue;
                }
                // Any value other than 1 counts as a right-side win, so a listed battle is never
                // left at -1.
                mBattleLeftWin[battle_id] = battles[i]["left_win"].toInt() == 1 ? 1 : 0;
                if (battles[i].Contains("replay_id"))
                {
                    mBattleReplayID[battle_id] = battles[i]["replay_id"].toInt();
                }
            }
        }
    }

    /// <summary>
    /// Battles absent from this json keep their old totals. InitMatchInfo resets all bets, so call
    /// this after it.
    /// </summary>
    public void InitMatchBet(JsonData json)
    {
        for (int i = 0; i < json.Count; i++)
        {
            int battle_id = json[i]["battle_id"].toInt();
            if (battle_id < 0 || battle_id >= SKMatchManager.BATTLE_COUNT)
            {
                continue;
            }
            mBetLeft[battle_id] = json[i]["left_win"].toInt();
            mBetRight[battle_id] = json[i]["right_win"].toInt();
        }
    }

    public void ClearAll()
    {
        match_info = null;
        currentRound = SKMatchManager.Round.None;
        playerDict.Clear();
        mPlayerList.Clear();
        mBattleLeftWin = sNewIntArr(-1);
        mBattleReplayID = sNewIntArr(-1);
        mBetLeft = sNewIntArr(0);
        mBetRight = sNewIntArr(0);
    }

    /// <summary>
    /// Assumes battle ids are grouped by round in ascending order: the Top8 battles, then Top4,
    /// then Top2.
    /// </summary>
    public static SKMatchManager.Round sGetRound(int battle_id)
    {
        if (battle_id < SKMatchManager.BATTLE_TOP_8_0)
        {
            return SKMatchManager.Round.None;
        }
        if (battle_id <= SKMatchManager.BATTLE_TOP_8_3)
        {
            return SKMatchManager.Round.Top8;
        }
        if (battle_id <= SKMatchManager.BATTLE_TOP_4_1)
        {
            return SKMatchManager.Round.Top4;
        }
        if (battle_id <= SKMatchManager.BATTLE_TOP_2_0)
        {
            return SKMatchManager.Round.Top2;
        }
        return SKMatchManager.Round.None;
    }

    public static int sGetBattleStartId(SKMatchManager.Round round)
    {
        switch (round)
        {
            case SKMatchManager.Round.Top8:
                return SKMatchManager.BATTLE_TOP_8_0;
            case SKMatchManager.Round.Top4:
                return SKMatchManager.BATTLE_TOP_4_0;
            case SKMatchManager.Round.Top2:
                return SKMatchManager.BATTLE_TOP_2_0;
        }
        // Rounds without battles get BATTLE_COUNT, an id that every range check rejects.
        return SKMatchManager.BATTLE_COUNT;
    }

    static int sGetBattleNum(SKMatchManager.Round round)
    {
        switch (round)
        {
            case SKMatchManager.Round.Top8:
                return 4;
            case SKMatchManager.Round.Top4:
                return 2;
            case SKMatchManager.Round.Top2:
                return 1;
        }
        return 0;
    }

    //战斗的左右选手, 前一轮没打完则为null
    void GetBattlePlayers(int battle_id, out SKPlayerInfoData left, out SKPlayerInfoData right)
    {
        left = null;
        right = null;
        SKMatchManager.Round round = sGetRound(battle_id);
        // Example: the second Top4 battle has index 1 and takes the winners of Top8 battles
        // start+2 and start+3.
        int index = battle_id - sGetBattleStartId(round);
        if (round == SKMatchManager.Round.Top8)
        {
            // Both players of the pair must be present, otherwise both stay null.
            if (index * 2 + 1 < mPlayerList.Count)
            {
                left = mPlayerList[index * 2];
                right = mPlayerList[index * 2 + 1];
            }
        }
        else if (round != SKMatchManager.Round.None)
        {
            // round - 1 relies on the Round values being consecutive. GetWinner calls back into
            // this method, so the recursion goes down one round at a time until it reaches Top8.
            int preStart = sGetBattleStartId(round - 1);
            left = GetWinner(preStart + index * 2);
            right = GetWinner(preStart + index * 2 + 1);
        }
    }

    SKPlayerInfoData GetWinner(int battle_id)
    {
        if (battle_id < 0 || battle_id >= SKMatchManager.BATTLE_COUNT || mBattleLeftWin[battle_id] < 0)
        {
            return null;
        }
        SKPlayerInfoData left;
        SKPlayerInfoData right;
        GetBattlePlayers(battle_id, out left, out right);
        // A recorded result still yields null if the players of that battle cannot be resolved.
        return mBattleLeftWin[battle_id] == 1 ? left : right;
    }

    public float[] GetBattleBet(int battle_id)
    {
        // With an out-of-range id or no bets yet, both sides default to a rate of 1.
        float[] rate = new float[2] { 1f, 1f };
        if (battle_id < 0 || battle_id >= SKMatchManager.BATTLE_COUNT)
        {
            return rate;
        }
        float total = mBetLeft[battle_id] + mBetRight[battle_id];
        if (total > 0)
        {
            rate[0] = sCalcBetRate(mBetLeft[battle_id], total);
            rate[1] = sCalcBetRate(mBetRight[battle_id], total);
        }
        return rate;
    }

    //赔率 = 总下注 * 赔付系数 / 该侧下注, 最高MATCH_BET_MAX_RATE
    static float sCalcBetRate(float bet, float total)
    {
        if (bet <= 0)
        {
            // A side with no bets gets the cap.
            return SKMatchManager.MATCH_BET_MAX_RATE;
        }
        return System.Math.Min(SKMatchManager.MATCH_BET_MAX_RATE, total * SKMatchManager.MATCH_BET_BACK_RATE / bet);
    }

    public List<SKBattlePairData> GetRoundPair(SKMatchManager.Round round)
    {
        List<SKBattlePairData> list = new List<SKBattlePairData>();
        int start = sGetBattleStartId(round);
        int num = sGetBattleNum(round);
        for (int i = 0; i < num; i++)
        {
            SKPlayerInfoData left;
            SKPlayerInfoData right;
            GetBattlePlayers(start + i, out left, out right);
            if (left == null || right == null)
            {
                // Stops at the first pair that is not yet known, so any later pairs are left out
                // as well.
                break;
            }
            float[] rate = GetBattleBet(start + i);
            list.Add(new SKBattlePairData(start + i, left, right, rate[0], rate[1]));
        }
        return list;
    }

    public List<SKBattlePairData> GetCurrentRoundPair()
    {
        return GetRoundPair(currentRound);
    }

    public string GetCurrentRoundName()
    {
        switch (currentRound)
        {
            case SKMatchManager.Round.Top8:
                return KMulLanguage.sGetText("S_MATCH_ROUND_TOP4");
            case SKMatchManager.Round.Top4:
                return KMulLanguage.sGetText("S_MATCH_ROUND_TOP2");
            case SKMatchManager.Round.Top2:
                return KMulLanguage.sGetText("S_MATCH_ROUND_TOP1");
        }
        return KMulLanguage.sGetText("S_MATCH_MAIN_TITLE");
    }

    //进入该轮的选手
    public List<long> GetPlayerTopNum(SKMatchManager.Round round)
    {
        List<long> list = new List<long>();
        if (round == SKMatchManager.Round.Top8)
        {
            for (int i = 0; i < mPlayerList.Count; i++)
            {
                list.Add(mPlayerList[i].char_uid);
            }
        }
        else if (round > SKMatchManager.Round.Top8 && round <= SKMatchManager.Round.Top1)
        {
            int preStart = sGetBattleStartId(round - 1);
            int preNum = sGetBattleNum(round - 1);
            for (int i = 0; i < preNum; i++)
            {
                SKPlayerInfoData winner = GetWinner(preStart + i);
                if (winner != null)
                {
                    list.Add(winner.char_uid);
                }
            }
        }
        return list;
    }

    public SKPlayerInfoData GetTop1()
    {
        return GetWinner(SKMatchManager.BATTLE_TOP_2_0);
    }

    //赛程线: 每场打完的战斗依次为 左侧胜, 右侧胜
    public List<bool> GetWinLineList()
    {
        List<bool> list = new List<bool>();
        for (int i = 0; i < SKMatchManager.BATTLE_COUNT; i++)
        {
            if (mBattleLeftWin[i] < 0)
            {
                // Stops at the first unplayed battle, so results after a gap are not drawn.
                break;
            }
            // Example: a left win adds [true, false].
            list.Add(mBattleLeftWin[i] == 1);
            list.Add(mBattleLeftWin[i] == 0);
        }
        return list;
    }

    public int GetReplayID(int battle_id)
    {
        if (battle_id < 0 || battle_id >= SKMatchManager.BATTLE_COUNT)
        {
            return -1;
        }
        // Holds -1 when the battle is unplayed or no replay_id was sent.
        return mBattleReplayID[battle_id];
    }
}
