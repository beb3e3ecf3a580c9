/*
 * Confirmation dialog whose "don't ask again" choice is stored in PlayerPrefs under each
 * Local_Persist_Key: 1 means skip the prompt, and 0 or absent means ask. OpenOnce checks that flag
 * and either shows the dialog or runs the callback at once. OK runs the callback and saves the
 * checkbox state, while Cancel and Close hide the panel and destroy this component.
 * sCleanAllPayconfirm sets every listed key back to 0, so all those prompts appear again.
 */
using UnityEngine;

public class KPayConfirmPanel : MonoBehaviour {

	public UILabel				content;
	public UICheckbox			checkBox;

	private CommCallback		callback;

	public UIButton				closeButton;
	public UIButton				okButton;
	public UIButton				cancleButton;

	private Local_Persist_Key persistKey = Local_Persist_Key.NONE;
	void Awake ()
	{
		UIEventListener.Get(closeButton.gameObject).onClick					= BtnCallback_Cancle;
		UIEventListener.Get(cancleButton.gameObject).onClick				= BtnCallback_Cancle;
		UIEventListener.Get(okButton.gameObject).onClick					= BtnCallback_OK;
		
	}

	///注意：需要清理的存储项都添加在这
	///新功能需要弹窗确认的可以随时的加在这不要再创建新的存储项，只需要保证枚举值不要和其他本地存储冲突
	private static Local_Persist_Key[] needClearConfirm = new Local_Persist_Key[]{
		Local_Persist_Key.MONEY_TREE_PAY_CONFIRM,
		Local_Persist_Key.TREASURE_CLIP_SAFE,
		Local_Persist_Key.FORGE_HERO_UP,
		Local_Persist_Key.FORGE_GEM_MAKE,
		Local_Persist_Key.LOTTERY_PAY_CONFIRM,
		Local_Persist_Key.LOTTERY_PET_PAY_CONFIRM,
		Local_Persist_Key.MINE_AREA_REFRESH_PAY_CONFIRM,
		Local_Persist_Key.ITEM_STORE_PAY_CONFIRM,
		Local_Persist_Key.TRANSLATE_FORGET,
		Local_Persist_Key.TRAINING_FINISH,
		Local_Persist_Key.REFRESH_FAME_SHOP,
		Local_Persist_Key.REFRESH_EXPEDITION_SHOP,
		Local_Persist_Key.REFRESH_HEROPOINT_SHOP,
		Local_Persist_Key.COUNTRY_BUY_COUNT,
		Local_Persist_Key.COUNTRY_BUY_CLEAR
	};

	/// <summary>
	/// A missing key reads as the default 0, so a key never stored asks for confirmation.
	/// </summary>
	public static bool sCheckNeedConfirm(Local_Persist_Key persistKey)
	{
		string str					=  KCoreManager.sGetPersistDataKey(persistKey);
		int value					= 0;
		value						= PlayerPrefs.GetInt(str, 0);
		return (value == 0);
	}

	public void OpenOnce(Local_Persist_Key persistKey, string text, CommCallback callback)
	{
		if(sCheckNeedConfirm(persistKey))
		{
			Open(persistKey, text, callback);
		}
		else
		{
			if(callback != null)
			{
				callback();		// 如果已经确认过了
			}
		}
	}

	public void Open(Local_Persist_Key persistKey, string text, CommCallback callback)
	{
		gameObject.SetActive(true);
		content.text								= text;
		this.callback								= callback;
		this.persistKey								= persistKey;

		string str									= KCoreManager.sGetPersistDataKey(persistKey);
		int value									= 0;
		value										= PlayerPrefs.GetInt(str, 0);
		// Only a stored 1 ticks the box; any other value leaves it unticked.
		if(value == 1)
		{
			checkBox.isChecked						= true;
		}
		else
		{
			checkBox.isChecked						= false;
		}
		if(content.panel != null)
		{
			content.panel.Refresh();
		}
	}

	public void	Close()
	{
		gameObject.SetActive(false);

		DestoryThis();
	}

	void		BtnCallback_Cancle(GameObject go)
	{
		Close();
	}

	void		BtnCallback_OK(GameObject go)
	{
		if(callback != null)
		{
			callback();
		}
		// The checkbox is saved after the callback runs, and OK neither hides nor destroys the
		// panel itself.
		int value							= (checkBox.isChecked) ? 1 : 0;
		PlayerPrefs.SetInt(KCoreManager.sGetPersistDataKey(persistKey), value);
	}

	private void	DestoryThis()
	{
		// The connect panel's reference is cleared first so it no longer points at the removed
		// component. Component.Destroy removes only this script, not its GameObject.
		KCoreManager.GetInst().mConnectPanel.payConfirmPanel	= null;
		Component.Destroy(this);
	}

	public static void sCleanAllPayconfirm()
	{
		int len			 = needClearConfirm.Length;

		for( int idx = 0; idx < len; idx++)
		{
			PlayerPrefs.SetInt(KCoreManager.sGetPersistDataKey(needClearConfirm[idx]), 0);
		}
	}
}
