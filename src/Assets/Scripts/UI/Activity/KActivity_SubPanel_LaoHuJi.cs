/*
 * Runs a slot-machine activity: each spin costs gold, the server decides how much gold comes back,
 * and the digit labels roll before stopping on that amount. BtnCallback_Start checks remaining
 * spins and gold before sending the request, NCDCallback_Change keeps the response and starts the
 * roll, Update animates it, and FinishRoll applies the stored response to character data and the
 * labels. Update also refreshes the countdown to end_ts every frame.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 老虎机：花费元宝转一次，随机返还元宝。
/// GET_ACTIVITY_DATA 返回 end_ts、hint_text、cost_gold（本次花费）、remain_times（剩余次数）；
/// ACTIVITY_LAOHUJI_CHANGE 返回 get_gold（返还的元宝）、下一次的 cost_gold、remain_times 及角色数据（gold）。
/// </summary>
public class KActivity_SubPanel_LaoHuJi : MonoBehaviour
{
	/// <summary>
	/// Seconds before the leftmost digit stops.
	/// </summary>
	private const float ROLL_TIME = 1.5f;
	/// <summary>
	/// Extra seconds before each following digit stops.
	/// </summary>
	private const float STOP_INTERVAL = 0.4f;
	/// <summary>
	/// Seconds between random changes of still-rolling digits.
	/// </summary>
	private const float NUM_CHANGE_TIME = 0.05f;

	#region U3D 补充
	public KConnectPanel mConnectPanel;
	public UILabel mLabel_RemainDate;
	public UILabel mLabel_HintText;
	public UILabel mLabel_CostGold;
	public UILabel mLabel_RemainTimes;
	public UIButton mButton_Start;
	public GameObject mNumComps;
	#endregion

	private int mEndTS;
	private int mCostGold;
	private int mRemainTimes;
	/// <summary>
	/// Digit labels under mNumComps, gathered once on the first Open and indexed left to right.
	/// </summary>
	private UILabel[] mNumLabels;

	private bool mRolling = false;
	private float mRollTime;
	private float mNumChangeTime;
	private int mGetGold;
	/// <summary>
	/// Spin response held until the roll ends, so gold and spin count update only when the
	/// animation finishes.
	/// </summary>
	private JsonData mResultJson;

	void Awake()
	{
		UIEventListener.Get(this.mButton_Start.gameObject).onClick = this.BtnCallback_Start;
	}

	#region 打开关闭
	public bool Open(JsonData jsonData)
	{
		this.gameObject.SetActive(true);

		if(this.mNumLabels == null)
		{
			this.mNumLabels = this.mNumComps.GetComponentsInChildren<UILabel>();
		}

		this.mEndTS = jsonData["end_ts"].toInt();
		this.mLabel_HintText.text = jsonData["hint_text"].toString();
		this.mRolling = false;
		// Clearing mRolling before UpdateByJson lets the start button enable when spins remain.
		this.UpdateByJson(jsonData);
		this.ShowNumber(0);
		return true;
	}

	public void Close()
	{
		if(this.mRolling)
		{
			// Closing mid-roll finishes at once, so the stored result is still applied.
			this.FinishRoll();
		}
		this.gameObject.SetActive(false);
	}
	#endregion

	#region 内部方法
	private void UpdateByJson(JsonData jsonData)
	{
		this.mCostGold = jsonData["cost_gold"].toInt();
		this.mRemainTimes = jsonData["remain_times"].toInt();
		this.mLabel_CostGold.text = "" + this.mCostGold;
		this.mLabel_RemainTimes.text = "" + this.mRemainTimes;
		// The button stays disabled while rolling even if spins remain.
		this.mButton_Start.KSetIsEnable(this.mRemainTimes > 0 && !this.mRolling);
	}

	//每个数字框显示一位，高位在前。
	private void ShowNumber(int num)
	{
		int count = this.mNumLabels.Length;
		// Fills from the rightmost label, so with 3 labels 120 shows 1,2,0 and 5 shows 0,0,5;
		// digits beyond the label count are not shown.
		for(int i = count - 1; i >= 0; i --)
		{
			this.mNumLabels[i].text = "" + (num % 10);
			num /= 10;
		}
	}
	#endregion

	#region 数据交互
	private void BtnCallback_Start(GameObject go)
	{
		// Ignores clicks while a roll is in progress.
		if(this.mRolling)
		{
			return;
		}
		if(this.mRemainTimes <= 0)
		{
			this.mConnectPanel.mSimpleMessageDialog.SimpleShow("今天的次数已经用完了");
			return;
		}
		if(ValvaVio_Caches.sCharData.mGold < this.mCostGold)
		{
			this.mConnectPanel.messageDialog.ShowLackGold();
			return;
		}

		this.mConnectPanel.Connect(NetAction.ACTIVITY_LAOHUJI_CHANGE, null, this.NCDCallback_Change);
	}

	private void NCDCallback_Change(JsonData jsonData)
	{
		this.mResultJson = jsonData;
		this.mGetGold = jsonData["get_gold"].toInt();
		this.mRolling = true;
		this.mRollTime = 0;
		this.mNumChangeTime = 0;
		// Disabled during the roll; FinishRoll re-enables it through UpdateByJson if spins remain.
		this.mButton_Start.KSetIsEnable(false);
	}

	private void FinishRoll()
	{
		this.mRolling = false;
		this.ShowNumber(this.mGetGold);

		ValvaVio_Caches.sCharData.InitByJsonData(this.mResultJson);
		this.UpdateByJson(this.mResultJson);
		KAwardShowUnit.sShowAwardUnitOne(new ChestContainScript.ChestContainData() { chest_type = KGameDefine.ChestType.GOLD, mName = KGameDefine.GOLD_NAME, mNum = this.mGetGold });
	}
	#endregion

	void Update()
	{
		if(this.mRolling)
		{
			//数字依次停下：第 i 位在 ROLL_TIME + i * STOP_INTERVAL 时停在结果上。
			this.mRollTime += Time.deltaTime;
			this.mNumChangeTime += Time.deltaTime;
			bool change = this.mNumChangeTime >= NUM_CHANGE_TIME;
			if(change)
			{
				this.mNumChangeTime = 0;
			}

			int count = this.mNumLabels.Length;
			int num = this.mGetGold;
			// Every pass splits mGetGold into digits the same way ShowNumber does, so a stopped
			// label always holds its final digit.
			for(int i = count - 1; i >= 0; i --)
			{
				int digit = num % 10;
				num /= 10;
				// With 3 labels the digits stop at 1.5s, 1.9s and 2.3s from left to right.
				if(this.mRollTime >= ROLL_TIME + i * STOP_INTERVAL)
				{
					this.mNumLabels[i].text = "" + digit;
				}
				else if(change)
				{
					this.mNumLabels[i].text = "" + Random.Range(0, 10);
				}
			}

			// The roll ends when the rightmost digit stops.
			if(this.mRollTime >= ROLL_TIME + (count - 1) * STOP_INTERVAL)
			{
				this.FinishRoll();
			}
		}

		// Remaining activity time in seconds; zero or less shows the finished text.
		int remainSec = mEndTS - XSGameUtil.sGetNowTimestamp();
		if(remainSec <= 0)
		{
			this.mLabel_RemainDate.text = KMulLanguage.sGetText("S_ACT_OVER");
		}
		else
		{
			this.mLabel_RemainDate.text = KUtil.sParseTimeSeconds(remainSec, KUtil.PaseTSFormat.DateText);
		}
	}
}
