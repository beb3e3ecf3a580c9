/// <summary>
/// Identifies a battle participant: a character uid for players, or an NPC flag with its seed.
/// </summary>
public class SKPlayerBattleInfoData {

    public long char_uid;
    public bool is_npc;
    public long seed;

    public SKPlayerBattleInfoData(long char_uid, bool is_npc, long seed) {
        this.char_uid = char_uid; 
        this.is_npc = is_npc;
        this.seed = seed;
    }
}
