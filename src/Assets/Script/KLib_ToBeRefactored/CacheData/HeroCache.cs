/*
 * Keeps the player's battle heroes in a fixed array of HERO_LIST_MAX slots indexed by each hero's
 * list_id, and tracks which slot is the lead. InitBattleDataArr rebuilds the array from a JSON
 * list. ChangeBattleData does the same and then pushes the new total battle point to the character
 * info panel. The reload flag inherited from KCacheBase is cleared only when a non-empty list is
 * loaded.
 */
using LitJson;

public class HeroCache : KCacheBase
{
    public const int HERO_LIST_MAX = 5;
    public int lead_id;
    public int now_hero_at;
    private JsonData _savedJson;
    public SKHeroData[] battleDataArr;

    public HeroCache()
    {
    }

    public int GetLeadHeroID()
    {
        if (battleDataArr != null && battleDataArr[lead_id] != null)
        {
            return battleDataArr[lead_id].hero_id;
        }

        return 0;
    }

    public int GetBattlePointAll()
    {
        if (battleDataArr == null)
        {
            return 0;
        }

        int bp = 0;
        for (int i = 0; i < battleDataArr.Length; ++i)
        {
            if (battleDataArr[i] != null)
            {
                bp += battleDataArr[i].GetBattlePoint();
            }
        }
        return bp;
    }

    public bool IsExist(int list_id)
    {
        if (battleDataArr == null || battleDataArr.Length <= list_id || battleDataArr[list_id] == null)
        {
            return false;
        }

        return true;
    }

    public SKHeroData GetHeroData(int list_id)
    {
        if (battleDataArr == null || battleDataArr.Length <= list_id || battleDataArr[list_id] == null)
        {
            return null;
        }

        return battleDataArr[list_id];
    }

    public bool IsNeedReload()
    {
        return mReloadFlag;
    }

    public void InitBattleDataArr(JsonData jsonArr)
    {
        _savedJson = jsonArr;

        // The array is always replaced, so slots missing from the new list become null.
        battleDataArr = new SKHeroData[HERO_LIST_MAX];
        int cnt = jsonArr.Count;
        if (cnt == 0)
        {
            // An empty list leaves every slot null and keeps lead_id and the reload flag as they
            // were.
            return;
        }
        lead_id = 0;
        for (int i = 0; i < cnt; ++i)
        {
            // list_id must lie in 0 to HERO_LIST_MAX - 1, since it is used directly as the slot
            // index.
            int list_id = jsonArr[i]["list_id"].toInt();
            battleDataArr[list_id] = new SKHeroData(jsonArr[i]);
            if (battleDataArr[list_id].is_lead)
            {
                // If several entries are marked lead, the last one read wins.
                lead_id = list_id;
            }
        }

        now_hero_at = lead_id;

        mReloadFlag = false;
    }

    public bool ChangeBattleData(JsonData jsonData)
    {
        InitBattleDataArr(jsonData);
        KCharInfoPanelManager.sSetBattlePoint(GetBattlePointAll());
        return true;
    }

    public void SetLead(int new_lead)
    {
        // Both the current lead slot and new_lead must hold a hero; only the is_lead flags and
        // lead_id are updated.
        battleDataArr[lead_id].is_lead = false;
        battleDataArr[new_lead].is_lead = true;

        lead_id = new_lead;
    }

    public SKHeroData[] GetBattleDataArr()
    {
        return battleDataArr;
    }

    public int GetHeroNum()
    {
        return GetHeroNum(ValvaVio_Caches.sCharData.mLevel);
    }

    public int GetHeroNum(int level)
    {
        int num = 1;

        // Example with CHAR_MULSOUL_LV 10, CHAR_INCRE_NUM 5 and CHAR_MULSOUL_LIMIT 4: level 8
        // gives lv -1, so the result is 1. Level 9 gives lv 0, so the result is 1 + 0 + 1 = 2.
        // Level 14 gives 1 + 1 + 1 = 3. Level 30 gives 6, which is capped to 4.
        int lv = level - (KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LV"].toInt() - 1);

        if (lv < 0)
        {
            return num;
        }

        num += lv / KGameData.sJsObjData_GameStaticValues["CHAR_INCRE_NUM"].toInt() + 1;
        if (num > KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LIMIT"].toInt())
        {
            num = KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LIMIT"].toInt();
        }

        return num;
    }

    public override void UpdateComponets()
    {
        
    }
}
