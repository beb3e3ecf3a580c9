/// <summary>
/// Integer codes for three script types: word, skill and battle.
/// </summary>
public class SKBattleScriptManager
{

	public const int SCRIPT_TYPE_WORD		= 1;
	public const int SCRIPT_TYPE_SKILL		= 2;
	public const int SCRIPT_TYPE_BATTLE		= 3;

}
