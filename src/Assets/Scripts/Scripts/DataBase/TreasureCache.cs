/// <summary>
/// Holds a selected slot id, a battle clip id with its JSON, robCount and saftTime. ClearAll sets
/// them to slot 0, clip -1 with null JSON, saftTime 0 and robCount -99.
/// </summary>
public class TreasureCache : KCacheBase {
	public int selected_slot_id = 0;

	public LitJson.JsonData battleClipJson;

	public int robCount = 0;

	public int battle_clip_id = -1;

	public int saftTime = 0;

	public void ResetRobCount() {
		// Sets -99, not 0, so after ClearAll robCount differs from its value on a newly built
		// object.
		robCount = -99;
	}

	public void SetSlotID(int slot_id) {
		selected_slot_id = slot_id;
	}

	public int GetSlotID() {
		return selected_slot_id;
	}

	public void ClearSlotID() {
		selected_slot_id = 0;
	}

	public void SetBattleClipID(int clip_id) {
		battle_clip_id = clip_id;
	}

	public int GetBattleClipID() {
		return (battle_clip_id);
	}

	public void ClearBattleClipID() {
		battle_clip_id = -1;
		battleClipJson = null;
	}

	public void ClearAll() {
		ClearSlotID();
		ClearBattleClipID();
		saftTime = 0;
		ResetRobCount();
	}

	public override void UpdateComponets() {
	}
}
