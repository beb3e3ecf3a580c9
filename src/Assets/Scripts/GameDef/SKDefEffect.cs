/*
 * Names the effect ids used by SKFXManager's effect category; values 0 to 14 match positions in
 * its effect name and count tables, so EFFECT_SHOCK = 2 selects FX_Shock.
 */
using UnityEngine;

public class SKDefEffect {
  public const int EFFECT_HURT_MID = 0;
  public const int EFFECT_BLOOD = 1;
  public const int EFFECT_SHOCK = 2;
  public const int EFFECT_SKILL = 3;
  public const int EFFECT_LIGHT = 4;
  public const int EFFECT_ARROW = 5;
  public const int EFFECT_CLOUD = 6;
  public const int EFFECT_BURN = 7;
  public const int EFFECT_BOOM_QQZ = 8;
  public const int EFFECT_BOOM_BZ = 9;
  public const int EFFECT_BOOM_Jiu = 10;
  public const int EFFECT_BOOM_Ice = 11;
  public const int EFFECT_LABEL_CRIT = 12;
  public const int EFFECT_LABEL_BLOCK = 13;
  public const int EFFECT_LABEL_EVADE = 14;
  public const int EFFECT_YAN = 15;
}
