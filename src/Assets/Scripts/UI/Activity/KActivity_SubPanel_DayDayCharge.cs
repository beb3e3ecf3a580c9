/*
 * Shows the daily-charge activity. Open fills the charge-day count, hint text and two reward slots
 * (item icon, count, name and whether each gift was sent) from the server reply. Update counts
 * down to end_ts every frame while the panel is active. Open always returns true, so InitPanel
 * never reports a failure for this panel.
 */
using UnityEngine;
using LitJson;
using SimpleJSON;

public class KActivity_SubPanel_DayDayCharge : MonoBehaviour
{
	public UILabel mLabel_RemainDate;
	public UILabel label_HintDesc;
	public UILabel label_ChargeDay;
	public KIconTextureSprite icon_0;
	public KIconTextureSprite icon_1;
	public UILabel hero_get_num_0;
	public UILabel hero_get_num_1;
	public UILabel sendedLabel_0;
	public UILabel sendedLabel_1;
	public UILabel itemName_0;
	public UILabel itemName_1;

	private int mEndTS;

	#region 打开 关闭
	public bool Open(JsonData jsonData)
	{
		this.gameObject.SetActive(true);

		int charge_days = jsonData["charge_days"].toInt();
		mEndTS = jsonData["end_ts"].toInt ();
		int icon_id_0 = jsonData["hero_id_0"].toInt ();
		int icon_id_1 = jsonData["hero_id_1"].toInt ();
		int hero_num_0 = jsonData["hero_0_num"].toInt();
		int hero_num_1 = jsonData["hero_1_num"].toInt();


		label_ChargeDay.text = "累计充值天数: "+charge_days+"天";
		label_HintDesc.text = jsonData["hint_desc"].GetString();
		// A flag above 0 means that gift was already sent; otherwise the slot shows the condition
		// as unmet.
		bool sended_0 = jsonData["sended_0"].toInt() > 0;
		bool sended_1 = jsonData["sended_1"].toInt() > 0;

		if(sended_0)
		{
			sendedLabel_0.text = "[ffff00]礼包已发送![-]";
		}
		else
		{
            sendedLabel_0.text = "[aaaaaa]未达成条件![-]";
		}

		if(sended_1)
		{
			sendedLabel_1.text = "[ffff00]礼包已发送![-]";
		}
		else
		{
            sendedLabel_1.text = "[aaaaaa]未达成条件![-]";
		}
		hero_get_num_0.text = "X"+hero_num_0;
		hero_get_num_1.text = "X"+hero_num_1;

		int item_type_0 = jsonData["item_type_0"].toInt();
		int item_type_1 = jsonData["item_type_1"].toInt();

		icon_0.Init((KGameDefine.InventoryType)item_type_0,icon_id_0);
		icon_1.Init((KGameDefine.InventoryType)item_type_1,icon_id_1);

		itemName_0.text= jsonData["item_name_0"].GetString();
		itemName_1.text= jsonData["item_name_1"].GetString();

		return true;
	}

		
	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	#endregion
	void Update()
	{
		if(this.gameObject.activeSelf)
		{
			// Remaining seconds are end_ts minus XSGameUtil.sGetNowTimestamp; at zero or below the
			// activity-over text replaces the countdown.
			int remainSec = mEndTS - XSGameUtil.sGetNowTimestamp();
			string remainStr = KUtil.sParseTimeSeconds(remainSec, KUtil.PaseTSFormat.DateText);

			if(remainSec <= 0)
			{
				this.mLabel_RemainDate.text = KMulLanguage.sGetText("S_ACT_OVER");
			}
			else
			{
				this.mLabel_RemainDate.text = remainStr;
			}
		}
	}

	
}
