// Action kinds of a battle script line (the "action" field of battle_script).
public class SKBattleAction
{
	public enum ACTION
	{
		SPEAK = 0,
	}
}
