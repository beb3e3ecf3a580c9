/*
 * Animates UI fill bars. Each bar eases its sprite's fillAmount from a start value to a target
 * over 0.25 s. The owner sets a target with SetDestFill and must call UpdateFrame once per frame.
 * SKFilledBarFlash adds blinking once the shown fill is at or below 0.3, and SKFilledBarColor
 * blends the sprite color with the fill.
 */
using UnityEngine;

public class SKFilledBar {
	public const float ACTION_MAX_TIME = 0.25f;
	public UISprite barSprite;
	public float curTime;
	public float startFill;
	public float destFill;
	
	public SKFilledBar( UISprite sprite, float filled ){
		barSprite = sprite;
		startFill = filled;
		destFill = filled;
		barSprite.fillAmount = filled;
	}
	
	/// <summary>
	/// Checks the target fill, not the value currently drawn, so it is true as soon as a full
	/// target is set.
	/// </summary>
	public bool IsFillMax(){
		if(destFill >= 1f){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Restarting at time zero means the next animation begins from the previous target, not from
	/// the fill shown mid-tween.
	/// </summary>
	public virtual void SetDestFill( float dest ){
		curTime = 0;
		startFill = destFill;
		destFill = dest;
	}
	
	public virtual void UpdateFrame() {
		if(curTime < ACTION_MAX_TIME){
			// SmoothStep eases in and out. For example, going from 1 to 0.5, at 0.125 s t is 0.5
			// and the fill is 0.75.
			barSprite.fillAmount= Mathf.SmoothStep(startFill, destFill, curTime/ACTION_MAX_TIME);
			curTime += Time.deltaTime;
		}else{
			// Once the time is up, the fill is pinned to the target every frame.
			barSprite.fillAmount = destFill;
		}
	}
}

/*
 * 少于30%闪烁的血条
 */
public class SKFilledBarFlash : SKFilledBar {
	public const float FLASH_MAX_TIME = 0.3f;
	public const float FLASH_FILL_AMOUNT = 0.3f;
	public float flashTime;
	
	public SKFilledBarFlash( UISprite sprite, float filled ) : base( sprite, filled) {
	}

	public void SetAlpha( float a ){
		Color c = barSprite.color;
		c.a = a;
		barSprite.color = c;
	}
	
	public override void UpdateFrame() {
		if(curTime < ACTION_MAX_TIME){
			barSprite.fillAmount= Mathf.SmoothStep(startFill, destFill, curTime/ACTION_MAX_TIME);
			curTime += Time.deltaTime;
		}
		
		// Alpha follows a triangle wave with a 0.6 s period: 0 at the start, 1 at 0.3 s and back
		// to 0 at 0.6 s. For example, flashTime 0.45 gives (0.6 - 0.45) / 0.3 = 0.5.
		if(barSprite.fillAmount <= FLASH_FILL_AMOUNT){
			flashTime += Time.deltaTime;
			
			// Subtracting the period rather than zeroing keeps the leftover time, so the rhythm
			// does not drift with frame length.
			if(flashTime >= FLASH_MAX_TIME*2){
				flashTime -= FLASH_MAX_TIME*2;
			}
			
			float alpha = 0;
			if(flashTime > FLASH_MAX_TIME){
				alpha = (FLASH_MAX_TIME*2 - flashTime)/FLASH_MAX_TIME;
			}else{
				alpha = (flashTime)/FLASH_MAX_TIME;
			}
			SetAlpha(alpha);
		}else{
			// Above the threshold the bar is kept fully opaque.
			SetAlpha(1);
		}
	}
}

// 随比例改变颜色
public class SKFilledBarColor : SKFilledBar {
	private Color colorStart;
	private Color colorMax;
	
	public SKFilledBarColor( UISprite sprite, float filled, Color colorStart, Color colorMax ) : base( sprite, filled) {
		this.colorStart = colorStart;
		this.colorMax = colorMax;
		barSprite.color = colorStart;
	}
	
	public override void UpdateFrame() {
		if(curTime < ACTION_MAX_TIME){
			barSprite.fillAmount= Mathf.SmoothStep(startFill, destFill, curTime/ACTION_MAX_TIME);
			// The color is lerped by the fill itself, so an empty bar shows colorStart and a full
			// one shows colorMax. The color only changes during the 0.25 s tween.
			barSprite.color = Color.Lerp(colorStart, colorMax, barSprite.fillAmount);
			curTime += Time.deltaTime;
		}
	}
}
