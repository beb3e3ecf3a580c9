/*
 * Opens and closes the treasure, treasure clip, match and country windows as KSubPanelBase panels,
 * creating each on first use and keeping it in a field. GetSubPanel checks the player's level
 * against unlock levels from the game data and, when the feature is locked, shows a message
 * instead of returning a panel. The treasure and clip windows switch to each other and reuse the
 * stored close callback.
 */
using UnityEngine;

public class SKWindowManager : MonoBehaviour {

	public enum TYPE {
		TreasureMain,
		TreasureClip,
		Match,
		Country,
	};

	public KConnectPanel mConnectPanel;

	public SKTreasureMain treaMain;
	public SKTreasureClip treaClip;
	public SKMatchManager matchManager;
	public SKCountryMain countryMain;

	private CommCallback _closeCallback;

	public void OpenWindow(TYPE type, CommCallback closeCallback)
	{
		OpenWindow(type, closeCallback, 0);
	}

	public void OpenWindow(TYPE type, CommCallback closeCallback, int param)
	{
		_closeCallback = closeCallback;
		KSubPanelBase subPanel = GetSubPanel(type, param);
		// A locked or unmatched type yields null, so nothing opens.
		if (subPanel != null)
		{
			subPanel.OpenPanel(closeCallback);
		}
	}

	public void CloseWindow(TYPE type)
	{
		// Expects an unlocked type, since a null panel here throws.
		GetSubPanel(type).ClosePanel();
	}

	public KSubPanelBase GetSubPanel(TYPE type)
	{
		return GetSubPanel(type, 0);
	}

	public KSubPanelBase GetSubPanel(TYPE type, int param)
	{
		// At stored level 9 this is 10, so a feature with unlock level 10 is open.
		int newUserLevel = ValvaVio_Caches.sCharData.mLevel + 1;	//玩家开启新功能所需要的级别，但是服务端返回的数据是开启新功能的前一级。

		switch(type)
		{
		case TYPE.TreasureMain:
			if (newUserLevel < KGameData.sJsObjData_GameStaticValues["TREASURE_USE_LEVEL"].toInt())
			{
				mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TREASURE_OPEN_INFO", 
				    KGameData.sJsObjData_GameStaticValues["TREASURE_USE_LEVEL"].toInt()));
			}else{
				if (treaMain == null)
				{
					// Created once and kept; the clip button callback is attached only at
					// creation.
					treaMain = SKTreasureMain.CreateAndInit(mConnectPanel, gameObject.transform);
					treaMain.InitBtnClipCallEvent(BtnToClipEvent);
				}

				return treaMain;
			}
			break;
		case TYPE.TreasureClip:
			if (newUserLevel < KGameData.sJsObjData_GameStaticValues["TREASURE_ROB_LEVEL"].toInt())
			{
				mConnectPanel.mSimpleMessageDialog.SimpleShow(KGameDefine.COLOR_MODULE_NAME + "奥义夺宝" + "[-][ffff00]"
				                                              +KGameData.sJsObjData_GameStaticValues["TREASURE_ROB_LEVEL"].toInt() + "级[-]开启");
			}else{
				if (treaClip == null)
				{
					treaClip = SKTreasureClip.CreateAndInit(mConnectPanel, gameObject.transform);
					treaClip.InitBtnTreaCallEvent(BtnToTreaEvent);
				}

				return treaClip;
			}
			break;
		case TYPE.Match:
			// Match has no level check and is always returned.
			if (matchManager == null)
			{
				matchManager = SKMatchManager.CreateAndInit(gameObject.transform);
			}
			return matchManager;
		case TYPE.Country:
			if (newUserLevel < KGameData.sJsObjData_GameStaticValues["COUNTRY_OPEN_LEVEL"].toInt())
			{
				mConnectPanel.mSimpleMessageDialog.SimpleShow(KGameDefine.COLOR_MODULE_NAME + "国战" + "[-][ffff00]"
				                                              +KGameData.sJsObjData_GameStaticValues["COUNTRY_OPEN_LEVEL"].toInt() + "级[-]开启");
			}else{
				if (countryMain == null)
				{
					countryMain = SKCountryMain.CreateAndInit(gameObject.transform);
					// param only picks the sub panel at creation; a later call with another param
					// reuses the existing window unchanged.
					countryMain.InitSubPanel(param);
				}
				return countryMain;
			}
			break;
		}
		return null;
	}

	private void BtnToClipEvent(GameObject gObj)
	{
		CloseWindow(TYPE.TreasureMain);
		// Passes on the close callback from the earlier open, so the final close still reaches the
		// first caller.
		OpenWindow(TYPE.TreasureClip, _closeCallback);
	}

	private void BtnToTreaEvent(GameObject gObj)
	{
		mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Jump_AY);
		CloseWindow(TYPE.TreasureClip);
		OpenWindow(TYPE.TreasureMain, _closeCallback);
	}
}
