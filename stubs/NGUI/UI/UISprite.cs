// Stands in for NGUI 2.x UISprite (with the game's uvRect and SetDisableStatus): keeps atlas, sprite name, fill and uv rect.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";
	[SerializeField] float mFillAmount = 1f;
	[SerializeField] Rect mUVRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] bool mDisableStatus = false;
	[System.NonSerialized] UIAtlas mAtlas;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	// Part of the sprite that is shown, in 0..1 units.
	public Rect uvRect
	{
		get { return mUVRect; }
		set { mUVRect = value; }
	}

	// Switches the sprite's disabled (grey) look.
	public void SetDisableStatus (bool disable)
	{
		mDisableStatus = disable;
	}
}
