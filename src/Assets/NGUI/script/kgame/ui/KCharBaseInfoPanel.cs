/*
 * Shows the player's info popup and opens settings from it. OpenPanel shows the panel and replays
 * its scale tween. It then builds a text block of encoded id, level and experience from the cached
 * character data, and sets the nickname and hero icon. The settings panel is loaded from a prefab
 * on the first settings click and reused afterwards.
 */
using UnityEngine;
using System.Text;

public class KCharBaseInfoPanel : MonoBehaviour
{
	public UIButton closeButton;
	
	public UIButton settingButton;
	
	public UILabel infoLabel;
	
	public UILabel nameLabel;
	
	private KSettingPanel settingPanel;
	public KIconTextureSprite icon;

	public void OpenPanel()
	{
		base.gameObject.SetActive(true);
		TweenScale component = ((Component)((Component)this.closeButton).transform.parent).GetComponent<TweenScale>();
		((Behaviour)component).enabled = true;
		// Reset before Play restarts the tween from the beginning on every open.
		component.Reset();
		component.Play(true);
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("ID:" + ValvaVio_Caches.sEncodedCharUID).Append("\n");
		// mLevel is shown plus one, so a stored 0 appears as level 1.
		stringBuilder.Append(KMulLanguage.sGetText("S_LEVEL_T")).Append(":").Append(string.Empty + (ValvaVio_Caches.sCharData.mLevel + 1)).Append("\n");
		// From mLevel 99 (shown as level 100) the max-level notice replaces the experience line.
		if (ValvaVio_Caches.sCharData.mLevel >=99) {
			stringBuilder.Append (KMulLanguage.sGetText ("S_NOTICE_MAX_LEVEL") + "!");
		} else {
			// Shows current experience over the amount needed at this level, looked up by the
			// stored level.
			stringBuilder.Append (KMulLanguage.sGetText ("S_EXP_T")).Append (":").Append (KGameDefine.LABEL_COLOR_EXP + ValvaVio_Caches.sCharData.mExp + "/" + KGameData.sGetLevelUpExp (ValvaVio_Caches.sCharData.mLevel));
		}
		this.infoLabel.text = stringBuilder.ToString();
		this.nameLabel.text = ValvaVio_Caches.sKCharInfo.mNickName;
		this.icon.Init(KGameDefine.InventoryType.HERO, ValvaVio_Caches.sCharData.mHeroID);
	}

	private void Awake()
	{
		UIEventListener.Get(this.closeButton.gameObject).onClick = BtnCallback_Close;
		UIEventListener.Get (this.settingButton.gameObject).onClick = BtnCallback_Setting;
	}

	private void BtnCallback_Close(GameObject go)
	{
		this.gameObject.SetActive(false);
	}
	
	private void BtnCallback_Notice(GameObject go)
	{
	}

	private void BtnCallback_Setting(GameObject go)
	{
		// Created only on the first click. Later clicks reuse the same instance.
		if (this.settingPanel == null)
		{ 
			GameObject gameObject = KMainSceneManager.sLoadPanelModulePrefab (KMainSceneManager.ExtraPanelModule.Setting, this.gameObject, -50f);
			this.settingPanel = gameObject.GetComponent<KSettingPanel> ();
			// Hidden right after loading so that OpenPanel below shows it.
			this.settingPanel.gameObject.SetActive (false);
			this.settingPanel.mReportPanel.mConnectPanel = KCoreManager.inst.mConnectPanel;
		}
		this.settingPanel.OpenPanel (null);
	}
}
