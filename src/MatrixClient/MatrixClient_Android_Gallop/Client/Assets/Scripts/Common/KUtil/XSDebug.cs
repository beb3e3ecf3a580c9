/// <summary>
/// Holds debug switches as compile-time constants, along with a debug program version string, plus
/// two static fields that can change at run time: a debug character UID and an on/off switch for
/// Umeng, which is on by default. The compiler substitutes each constant at its point of use, so
/// changing one requires rebuilding the code that reads it.
/// </summary>
public class XSDebug
{
	public const bool NOT_AUTO_LOGIN = false;
	public const bool SKIP_PROGRAM_VERSION_CHECK = false;
	public const int NEWBIE_TEACH_ID = -1;

	public const string DEBUG_PROGRAM_VERSION = "1.0.0";

	public const bool SKIP_OPENNING = false;
	public const bool NO_SOUND = false;
	public const bool DEBUG_LOG_ON = false;
	
	public const bool USER_SMHERO_MANAGER = false;

	public const bool DEBUG_SKILL_RATE = false;
	public const bool DEBUG_USER_ANIM_ALL = false;
	
	public const bool DEBUG_BATTLE_AY = false;

	public static long MAINSCENE_DEBUG_CHAR_UID = 10058100001;// 测试角色 
	public static bool UMENG_SWITCH = true;

}
