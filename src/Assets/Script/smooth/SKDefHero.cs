/// <summary>
/// Integer codes for heroes, camp, skill features, rarity, weapon, country and attribute kind. Each
/// group counts up from 0 by chaining on the previous constant, so values repeat across groups and
/// are only meaningful within their own group. Adding a name in the middle of a group shifts every
/// later code in it.
/// </summary>
public class SKDefHero
{
		public const int HERO_ZHAO_YUN = 0;
		public const int HERO_LV_BU = HERO_ZHAO_YUN + 1;

		public const int CAMP_PLAYER0 = 0;

		//技能特征
		public const int SKILL_FEATURE_ATT = 0;
		public const int SKILL_FEATURE_DEF = SKILL_FEATURE_ATT + 1;
		public const int SKILL_FEATURE_ASSIST = SKILL_FEATURE_DEF + 1;
		public const int SKILL_FEATURE_SPECIAL = SKILL_FEATURE_ASSIST + 1;

		//稀有度
		public const int RARE_NORMAL = 0;
		public const int RARE_MIDDLE = RARE_NORMAL + 1;
		public const int RARE_HIGH = RARE_MIDDLE + 1;
		public const int RARE_LEGEND = RARE_HIGH + 1;

		//武器类型
		public const int WEAPON_GLOVE = 0;
		public const int WEAPON_DIRK = WEAPON_GLOVE + 1;
		public const int WEAPON_SWORD = WEAPON_DIRK + 1;
		public const int WEAPON_SPEAR = WEAPON_SWORD + 1;
		public const int WEAPON_BROADAX = WEAPON_SPEAR + 1;

		//国家
		public const int COUNTRY_WEI = 0;
		public const int COUNTRY_SHU = COUNTRY_WEI + 1;
		public const int COUNTRY_WU = COUNTRY_SHU + 1;
		public const int COUNTRY_QUNXIONG = COUNTRY_WU + 1;

		//类型
		public const int KIND_STRENGTH = 0;
		public const int KIND_AGILITY = KIND_STRENGTH + 1;
		public const int KIND_STAMINA = KIND_AGILITY + 1;
}
