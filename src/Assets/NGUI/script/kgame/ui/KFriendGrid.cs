/*
 * Shows one friend in a grid cell. SetFriendGrid stores the friend and a click callback, then
 * draws the hero icon at size 120 with the nickname and background. SetToNull clears the icon and
 * callback, so an empty cell ignores clicks. A click passes the cell itself to the callback.
 */
using UnityEngine;

public class KFriendGrid : KInventoryItem
{
	[HideInInspector]public FriendSimpleInfo mFriendInfo;
	
	public CommCallbackWithObj mCommCallback;

	public override void SelfInit()
	{
		this.SetToNull();
		UIEventListener.Get (this.gameObject).onClick = OnClickProc;
	}
	public void SetFriendGrid(FriendSimpleInfo friendInfo, CommCallbackWithObj callback)
	{
		this.mFriendInfo = friendInfo;
		this.mCommCallback = callback;
		// mFriendInfo must be set before this call, because the InitItem override reads the
		// nickname from it.
		this.InitItem(KGameDefine.InventoryType.HERO, friendInfo.mHeroID, 120, false);
	}
	
	public void SetToNull ()
	{
		this.InitItem (KGameDefine.InventoryType.NONE, 0);
		this.mCommCallback = null;
		this.transform.FindChild("Background").gameObject.SetActive(false);
	}
	
	private void OnClickProc (GameObject obj)
	{
		// The click is ignored when no callback is set, as after SetToNull.
		if (this.mCommCallback != null)
		{
			this.mCommCallback(this);
		}
	}

	public override void InitItem (KGameDefine.InventoryType invType, int id, int size, bool clipHero)
	{
		// NONE clears the name and hides the background. Any other type draws the icon and shows
		// the friend's nickname and background.
		if (invType == KGameDefine.InventoryType.NONE)
		{
			this.mIconTextureSpr.Init(invType, 0);
			mNameLabel.text = string.Empty;
			this.transform.FindChild("Background").gameObject.SetActive(false);
		}
		else
		{
			this.mIconTextureSpr.Init(invType, id, size, clipHero);
			mNameLabel.text = this.mFriendInfo.mNickName;
			this.transform.FindChild("Background").gameObject.SetActive(true);
		}
	}
}
