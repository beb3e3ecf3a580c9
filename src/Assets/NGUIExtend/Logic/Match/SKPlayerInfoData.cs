/*
 * Holds a player's uid, name, hero id and fight value, and answers whether that player advanced
 * beyond a given match round using the cached match data.
 */
using UnityEngine;
using System.Collections.Generic;

public class SKPlayerInfoData
{

    public long char_uid;
    public string char_name;
    public int hero_id;
    public int fight;

    public SKPlayerInfoData(long char_uid, string name, int hero_id, int fight)
    {
        this.char_uid = char_uid;
        char_name = name;
        this.hero_id = hero_id;
        this.fight = fight;
    }

    public bool IsWinInRound(SKMatchManager.Round round)
    {
        // Top1 and any later round count as not won, since there is no next round to look up.
        if (round >= SKMatchManager.Round.Top1)
        {
            return false;
        }

        // A player won a round if their uid appears among those who reached the following round.
        List<long> win_uid_list = Sky_Caches.match.GetPlayerTopNum(round + 1);
        if (win_uid_list.Contains(this.char_uid))
        {
            return true;
        }
        return false;
    }
}
