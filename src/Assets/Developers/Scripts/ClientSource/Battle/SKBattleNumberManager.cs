/*
 * Turns battle events into floating numbers through a static KFX_NumberAnimManager. sInstance must
 * be given that manager before any number is created, and sRelease clears it. Both creators raise
 * the position by 200 units and flatten z to 0. They then choose the text and scale from TYPE: one
 * passes a colour and the other a font and direction. Zero damage or SP loss shows as "-0", other
 * damage values print as given, and HP or SP gains get a "+" prefix, so 35 becomes "+35".
 */
using UnityEngine;

public class SKBattleNumberManager
{
	public enum TYPE
	{
		DAMAGE,
		DAMAGE_CRIT,
		DAMAGE_BLOCK,
		HP_UP,
		SP_UP,
		SP_DOWN,
	}
	
	public static Color		damageColor = new Color(1, 1, 0);	//MYYELLOW
	public static Color		critColor = new Color(1, 0, 0);	//MYRED
	public static Color		hpUpColor = new Color(0, 1, 0);	//MYGREEN
	public static Color		spUpColor = new Color(0, 0, 1);	//MYBLUE

	static KFX_NumberAnimManager	_numberAnim;

	public static void sInstance(KFX_NumberAnimManager anim)
	{
		_numberAnim = anim;
	}

	public static void sRelease()
	{
		_numberAnim = null;
	}

	public static void sCreateNumberColor(TYPE type, int num, Vector3 pos)
	{
		string txt = string.Empty;
		Color color = damageColor;
		float scale = 1f;
		// Example: (10, 50, 3) becomes (10, 250, 0).
		pos = new Vector3(pos.x, pos.y+200, 0f);
		
		switch(type)
		{
		case TYPE.DAMAGE:
			txt = num == 0 ? "-0" : num.ToString();
			color = damageColor;
			break;
		case TYPE.DAMAGE_CRIT:
			txt = num == 0 ? "-0" : num.ToString();
			color = critColor;
			// Critical hits are drawn 25% larger and blocked hits 25% smaller; every other type
			// uses scale 1.
			scale = 1.25f;
			break;
		case TYPE.DAMAGE_BLOCK:
			txt = num == 0 ? "-0" : num.ToString();
			color = damageColor;
			scale = 0.75f;
			break;
		case TYPE.HP_UP:
			txt = "+" + num;
			color = hpUpColor;
			break;
		case TYPE.SP_UP:
			txt = "+" + num;
			color = spUpColor;
			break;
		case TYPE.SP_DOWN:	// 속도만 변하면 -0으로 보임
			txt = num == 0 ? "-0" : num.ToString();
			color = spUpColor;
			break;
		}
		
		// Throws a NullReferenceException if sInstance has not been called or sRelease has already
		// run.
		_numberAnim.SetNumberAnim(txt, pos, color, scale);
	}

	public static void sCreateNumber(int direction, TYPE type, int num, Vector3 pos)
	{
		string txt = string.Empty;
		float scale = 1f;
		pos = new Vector3(pos.x, pos.y+200, 0f);
		// Damage and blocked damage keep the Damage font; the other types switch to Crit, HP or SP
		// below.
		KFX_NumberAnimManager.FONT_TYPE font = KFX_NumberAnimManager.FONT_TYPE.Damage;
		
		switch(type)
		{
		case TYPE.DAMAGE:
			txt = num == 0 ? "-0" : num.ToString();
			break;
		case TYPE.DAMAGE_CRIT:
			txt = num == 0 ? "-0" : num.ToString();
			font = KFX_NumberAnimManager.FONT_TYPE.Crit;
			scale = 1.25f;
			break;
		case TYPE.DAMAGE_BLOCK:
			txt = num == 0 ? "-0" : num.ToString();
			scale = 0.75f;
			break;
		case TYPE.HP_UP:
			txt = "+" + num;
			font = KFX_NumberAnimManager.FONT_TYPE.HP;
			break;
		case TYPE.SP_UP:
			txt = "+" + num;
			font = KFX_NumberAnimManager.FONT_TYPE.SP;
			break;
		case TYPE.SP_DOWN:	// 속도만 변하면 -0으로 보임
			txt = num == 0 ? "-0" : num.ToString();
			font = KFX_NumberAnimManager.FONT_TYPE.SP;
			break;
		}

		// The direction is passed through untouched for the anim manager to use.
		_numberAnim.SetNumberAnim(direction, font, txt, pos, scale);
	}
}
