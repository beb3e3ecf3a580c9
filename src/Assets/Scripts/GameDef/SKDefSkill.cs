using UnityEngine;

/// <summary>
/// Skill trigger phases 0 to 6. TYPE_NUM is the count for arrays sized by phase.
/// </summary>
class SKDefSkill {
  public const int TYPE_START = 0; // Start
  public const int TYPE_DEFENCE_BEFORE = 1; // 防御生效前
  public const int TYPE_ACTION_BEFORE = 2; // 出手前
  public const int TYPE_ATTACK = 3; // 攻击
  public const int TYPE_DEFENCE = 4; // 防御
  public const int TYPE_ATTACK_PLUS = 5; // 攻击附加效果
  public const int TYPE_OTHER = 6; // 其他
  public const int TYPE_NUM = 7; // SkillNum


  public const int SKILL_COUNT = 40; 
  // IDDefAttSkill
  public const int ATT_HQS = 0; // 火球术
  public const int ATT_PLZ = 1; // 霹雳掌
  public const int ATT_SDS = 2; // 闪电术
  public const int ATT_FRS = 3; // 风刃术
  public const int ATT_WSFT = 4; // 无生服体
  public const int ATT_QKYJ = 5; // 乾坤衣击
  public const int ATT_LFS = 6; // 裂釜术
  public const int ATT_XYS = 7; // 雪印术
  public const int ATT_XMS = 8; // 虚灭术
  public const int ATT_YXHY = 9; // 以血还元
  // IDDefDefSkill
  public const int DEF_GLHT = 10; // 杠雷护体
  public const int DEF_JZZ = 11; // 金钟罩
  public const int DEF_PX = 12; // 飘雪
  public const int DEF_JJJ = 13; // 金戟架
  public const int DEF_FJ = 14; // 反击
  public const int DEF_XZS = 15; // 影嗜术
  public const int DEF_CYS = 16; // 残印术
  public const int DEF_BGD = 17; // 八卦盾
  public const int DEF_HCS = 18; // 护尘术
  public const int DEF_CYD = 19; // 忏业盾
  // IDDefAssSkill
  public const int ASS_FSS = 20; // 反噬术
  public const int ASS_JXS = 21; // 静心术
  public const int ASS_QXJZ = 22; // 七星剑阵
  public const int ASS_LSS = 23; // 流殇术
  public const int ASS_LYS = 24; // 冽阳术
  public const int ASS_SMS = 25; // 噬魔术
  public const int ASS_GW = 26; // 鼓舞
  public const int ASS_SDS = 27; // 霜冻术
  public const int ASS_XZKB = 28; // 血之狂暴
  public const int ASS_NP = 29; // 涅槃
  // IDDefSpeSkill
  public const int SPE_ZZZS = 30; // 珠之追殇
  public const int SPE_WLHD = 31; // 乌岚横刀
  public const int SPE_QQZ = 32; // 七情咒
  public const int SPE_JIU = 33; // 酒
  public const int SPE_GDS = 34; // 蛊毒术
  public const int SPE_XR = 35; // 虚弱
  public const int SPE_FZS = 36; // 咒蚀术
  public const int SPE_WDS = 37; // 无毒术
  public const int SPE_BZ = 38; // 宝竹
  public const int SPE_SXZ = 39; // 石蓄杖
  /// <summary>
  /// Matches "FX_Block" at index 40 of SKFXManager.mFXSkillName.
  /// </summary>
  public const int SPE_BLOCK = 40; // 格挡
  // IDDefAy
  public const int AY_METAL = 41; // 发挥、地刺、雷蚀、冰冻
  public const int AY_WOOD = 42; // 反伤、生命、中毒、暴击
  public const int AY_WATER = 43; // 连击、连击、雷蚀
  public const int AY_FIRE = 44; // 反伤、地刺、伤势
  public const int AY_EARTH = 45; // 生命、冰冻、麻痹
  
}
