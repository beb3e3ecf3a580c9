/*
 * Pans and zooms the object's own transform as a map wider than the screen, keeping the view
 * inside the content. Awake caches the transform and runs Init, which takes the unscaled content
 * size from the subclass's GetSize and derives mCenterOff. mCenterOff is half the horizontal
 * overflow and sets both horizontal borders. scroll moves the position, truncates it to whole
 * units and lets fixViewBound clamp it. scaleSmooth changes the zoom, recomputes mCenterOff and
 * clamps again. Both vertical borders are 0, so the map only moves sideways.
 */
using UnityEngine;

public abstract class KMapBase : MonoBehaviour {

	/// <summary>
	/// Upper zoom limit for scaleSmooth; a value of 0 or less leaves zoom unbounded above.
	/// </summary>
	public float maxScaleRate;
	/// <summary>
	/// Current uniform zoom; scaleSmooth keeps it at 1 or more, and Init and resetScale set it back
	/// to 1.
	/// </summary>
	float _scaleRate;

	/// <summary>
	/// Unscaled content size from GetSize; getSizeW and getSizeH multiply it by _scaleRate.
	/// </summary>
	float _contentSizeW;
	float _contentSizeH;

	Transform _mTransform;
	
	public float viewSizeW
	{
		get
		{
			float w = Screen.width;
			return w;
		}
	}
	
	public float viewSizeH
	{
		get
		{
			float h = Screen.height;
			return h;
		}
	}
	
	float mCenterOff;	//如果mMapW==mSizeW，则为0。以中为轴向左右偏移的偏移值.

	/// <summary>
	/// Subclasses return the unscaled content width in x and height in y; Init reads it on each
	/// call.
	/// </summary>
	abstract public Vector2 GetSize();

	
	public void Awake() 
	{
		_mTransform = transform;
		Init();
	}

	/// <summary>
	/// Init resets _scaleRate to 1 without touching localScale. It must run before scroll or
	/// setPos, which use the cached transform.
	/// </summary>
	public virtual void Init() 
	{
		_mTransform = transform;
		
		_scaleRate = 1;
		
		Vector2 sizeWH = GetSize();
		
		_contentSizeW = sizeWH.x;
		_contentSizeH = sizeWH.y;

		UpdateCenterOff();
	}
	
	void UpdateCenterOff()
	{
		float StrechRate = KCoreManager.GetInst().sV2StrechScale.x;
		
		// Example: content 1600 wide, zoom 1, screen 960, stretch 1 gives (1600 - 960) * 0.5 =
		// 320, so x ranges from -320 (right border) to 320 (left border). At zoom 2 the offset
		// becomes (3200 - 960) * 0.5 = 1120.
		mCenterOff = (getSizeW() - viewSizeW/StrechRate) * 0.5f;
	}
	
	//重置缩放
	public void resetScale(){
		Vector3 mScale = new Vector3(1,1);
		transform.localScale = mScale;
		_scaleRate = 1;
		UpdateCenterOff();
	}
	
	
	/// <summary>
	/// Returns how far the map actually moved after clamping, which can be less than requested at a
	/// border.
	/// </summary>
	public Vector2 scroll(float vx, float vy)
	{
		// Only horizontal movement is divided by the stretch scale, and the zero check avoids
		// dividing by zero; vy passes through unchanged.
		if( KCoreManager.GetInst().sV2StrechScale.x != 0 )
			vx /= KCoreManager.GetInst().sV2StrechScale.x;
		
		float oldX = _mTransform.localPosition.x;
		float oldY = _mTransform.localPosition.y;
		
		Vector3 pos = _mTransform.localPosition;
		pos.x += vx;
		pos.y += vy;

		// Casting to int truncates toward zero, e.g. 12.7 becomes 12 and -12.7 becomes -12,
		// keeping positions on whole units.
		pos.x = (int)pos.x;
		pos.y = (int)pos.y;

		_mTransform.localPosition = pos;
		
		// fixViewBound compares against the position before the move to tell which border to test.
		Vector2 new2Old = fixViewBound(oldX, oldY);
		
		return new2Old;
	}
	
	public void setPos(float x, float y)
	{
		Vector3 pos = _mTransform.localPosition;
		pos.x = x;
		pos.y = y;
		_mTransform.localPosition = pos;
	}
	/*
	 * fix to display view
	 */
	Vector2 fixViewBound(float oldX, float oldY)
	{
		// Clamps only in the direction of motion. Moving left (x below oldX) stops at the right
		// border -mCenterOff, moving right stops at the left border mCenterOff, and an unchanged x
		// is left alone.
		float x = _mTransform.localPosition.x;
		float y = _mTransform.localPosition.y;
		
		if( x < oldX )
		{
			float maxX = getRightBorder();
			if( _mTransform.localPosition.x < maxX )
				x = maxX;
		}
		else if( x > oldX )
		{
			float minX = getLeftBorder();
			if( _mTransform.localPosition.x > minX )
				x = minX;
		}
		
		// Both vertical borders are 0, so any nonzero y is set back to 0.
		if( y > 0 )
		{
			float maxY = getBottomBorder();
			if( _mTransform.localPosition.y > maxY )
				y = maxY;
		}
		else if( y < 0 )
		{
			float minY = getTopBorder();
			if( _mTransform.localPosition.y < minY )
				y = minY;
		}
		
		setPos(x, y);
		
		// The delta is measured from the caller's old position, so scroll reports the net move
		// after clamping.
		Vector2 new2Old = new Vector2(x - oldX, y - oldY);
		
		return new2Old;
	}
	
	public float getLeftBorder() {
		return mCenterOff;
	}
	
	public float getRightBorder() {
		return -mCenterOff;
	}
	
	public float getTopBorder() {
		return 0;
	}
	
	public float getBottomBorder() {
		return 0;
	}

	
	/// <summary>
	/// Exact float comparison works here because clamping and the to*Border methods assign the
	/// border value itself.
	/// </summary>
	public bool AtHorizontalBorder() {
		return transform.localPosition.x == getLeftBorder() || transform.localPosition.x == getRightBorder();
	}

	public bool AtVerticalBorder() {
		return transform.localPosition.y == getTopBorder() || transform.localPosition.y == getBottomBorder();
	}
	
	//平滑缩放
	public void scaleSmooth(float scaleV)
	{
		// Example: with maxScaleRate 2, a rate of 1.8 plus 0.5 is capped at 2, and any step that
		// drops below 1 is raised to 1.
		_scaleRate += scaleV;
		
		if( _scaleRate < 1 )
		{
			_scaleRate = 1;
		}
		else if( maxScaleRate > 0 && _scaleRate > maxScaleRate )
		{
			_scaleRate = maxScaleRate;
		}
		
		Vector3 scale = transform.localScale;
		scale.x = _scaleRate;
		scale.y = _scaleRate;
		
		transform.localScale = scale;
		// The new scale must be set before UpdateCenterOff so the borders follow it.
		// fixViewBound(0, 0) then pulls x back inside: a negative x is held at or above
		// -mCenterOff and a positive x at or below mCenterOff.
		UpdateCenterOff();
		fixViewBound(0, 0);
	}

	public void toLeftBorder()
	{
		Vector3 pos = _mTransform.localPosition;
		
		pos.x = getLeftBorder();
		
		_mTransform.localPosition = pos;
	}
	
	
	public void toCenter()
	{
		Vector3 pos = _mTransform.localPosition;
		
		// The two borders mirror each other, so this midpoint works out to 0.
		float off = (getLeftBorder() + getRightBorder())  / 2;
		
		pos.x = off;
		
		_mTransform.localPosition = pos;
	}
	
	public void toRightBorder()
	{
		Vector3 pos = _mTransform.localPosition;
		
		pos.x = getRightBorder();
		
		_mTransform.localPosition = pos;
	}
	
	public float getOrgSizeW(){
		return _contentSizeW;
	}
	
	public float getOrgSizeH(){
		return _contentSizeH;
	}
	
	float getSizeW() {
		return _contentSizeW * _scaleRate;
	}
	
	float getSizeH() {
		return _contentSizeH * _scaleRate;
	}
	
}
