/*
 * Numbers pet skill ids in blocks of twelve. The _1, _2 and _3 animal constants take 0 to 11, 12
 * to 23 and 24 to 35, and the _1 and _2 stat constants take 36 to 47 and 48 to 59. Three FIGHT ids
 * follow at 60 to 62. The TYPE_ constants separate active, passive and base-attribute kinds and
 * are a separate numbering from the ids.
 */
using UnityEngine;

// Pet：主动id；Skill：主动id+天赋id
class SKDefSkillPet {
  public const int TYPE_ACTIVE = 0; // 主动
  public const int TYPE_PASSIVE = 1; // 被动
  public const int TYPE_BASE = 2; // 基础属性

  // 1阶
  public const int MOUSE_1 = 0;
  public const int BULL_1 = 1;
  public const int TIGER_1 = 2;
  public const int RABBIT_1 = 3;
  public const int DRAGON_1 = 4;
  public const int SNAKE_1 = 5;
  public const int HORSE_1 = 6;
  public const int SHEEP_1 = 7;
  public const int MONKEY_1 = 8;
  public const int CHICKEN_1 = 9;
  public const int DOG_1 = 10;
  public const int PIG_1 = 11;
  // 1阶遗产
  public const int CRITICAL_1 = 36;
  public const int SPEED_1 = 37;
  public const int HIT_1 = 38;
  public const int DEFENCE_1 = 39;
  public const int HP_1 = 40;
  public const int SP_1 = 41;
  public const int ATTACK_1 = 42;
  public const int BREAK_1 = 43;
  public const int TOUGH_1 = 44;
  public const int EVAD_1 = 45;
  public const int BLOCK_1 = 46;
  public const int PIERCE_1 = 47;

  // 2阶
  public const int MOUSE_2 = 12;
  public const int BULL_2 = 13;
  public const int TIGER_2 = 14;
  public const int RABBIT_2 = 15;
  public const int DRAGON_2 = 16;
  public const int SNAKE_2 = 17;
  public const int HORSE_2 = 18;
  public const int SHEEP_2 = 19;
  public const int MONKEY_2 = 20;
  public const int CHICKEN_2 = 21;
  public const int DOG_2 = 22;
  public const int PIG_2 = 23;
  // 2阶遗产
  public const int CRITICAL_2 = 48;
  public const int SPEED_2 = 49;
  public const int HIT_2 = 50;
  public const int DEFENCE_2 = 51;
  public const int HP_2 = 52;
  public const int SP_2 = 53;
  public const int ATTACK_2 = 54;
  public const int BREAK_2 = 55;
  public const int TOUGH_2 = 56;
  public const int EVAD_2 = 57;
  public const int BLOCK_2 = 58;
  public const int PIERCE_2 = 59;
  

  // 3阶
  public const int MOUSE_3 = 24;
  public const int BULL_3 = 25;
  public const int TIGER_3 = 26;
  public const int RABBIT_3 = 27;
  public const int DRAGON_3 = 28;
  public const int SNAKE_3 = 29;
  public const int HORSE_3 = 30;
  public const int SHEEP_3 = 31;
  public const int MONKEY_3 = 32;
  public const int CHICKEN_3 = 33;
  public const int DOG_3 = 34;
  public const int PIG_3 = 35;

  /// <summary>
  /// The fight ids continue directly after the last stat id, PIERCE_2 = 59.
  /// </summary>
  public const int FIGHT_1 = 60; // 战斗
  public const int FIGHT_2 = 61; // 黄泉
  public const int FIGHT_3 = 62; // 毒雾
}
