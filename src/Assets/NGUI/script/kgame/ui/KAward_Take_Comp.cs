/*
 * Shows one chest reward slot whose rules come from its owner. Init stores the slot index and two
 * callbacks: one says whether the slot may be taken now, and the other performs the take. Both the
 * icon and the take button open the chest detail panel. That panel gets the current allow result
 * and Take, so confirming there calls the take callback with this slot's index.
 */
using UnityEngine;
using SimpleJSON;

public class KAward_Take_Comp : MonoBehaviour
{
	public KInventoryChestDetailPanel mChestDetailPanel;
	public UIButton mButton_Take;
	public KIconTextureSprite mIcon;
	public UILabel mLabelTitle;
	public UILabel mLabel_ButtonText;
	CommCallbackSysObj mTakeCallback;
	CommBoolCallbackSysObj mAllowTakeCallback;
	string mAwardData;
	int mIconID;
	int mIndex;
	//表示是第几个宝箱
	
	public void Init(string title, int icon, int index, string awardData, CommCallbackSysObj takeCallback, CommBoolCallbackSysObj boolCallback, string initButtonText) {
		mIndex = index;
		mAllowTakeCallback = boolCallback;
		mIconID = icon;
		this.mTakeCallback = takeCallback;
		this.mLabelTitle.text = title;
		this.mIcon.Init (KGameDefine.InventoryType.CHEST, icon);
		this.mAwardData = awardData;
		// The enable state is checked again here and in SetButtonText, so the owner's callback is
		// asked twice during Init.
		this.UpdateButtonAvailable();
		this.SetButtonText(initButtonText);
	}

	public void UpdateButtonAvailable()
	{
		// The owner decides by slot index, so calling this again after the owner's data changes
		// refreshes the button.
		if (mAllowTakeCallback.Invoke(mIndex))
		{
			this.mButton_Take.KSetIsEnable (true);
		}
		else
		{
			this.mButton_Take.KSetIsEnable (false);
		}
	}

	public void SetButtonText(string text)
	{
		this.UpdateButtonAvailable();
		this.mLabel_ButtonText.text = text;
	}

	private void Awake()
	{
		UIEventListener.Get (mIcon.gameObject).onClick = BtnCallback_Show;
		UIEventListener.Get (mButton_Take.gameObject).onClick = BtnCallback_Take;
	}

	private void BtnCallback_Show(GameObject go)
	{
		string chestDescName = CharInventoryData.sGetCustomChestName (this.mAwardData);
		// The allow result is read at open time and passed to the detail panel along with Take as
		// its take action.
		this.mChestDetailPanel.Open (chestDescName, this.mAwardData, this.mIconID, Take, this.mAllowTakeCallback.Invoke(this.mIndex));
	}

	private void Take()
	{
		this.mTakeCallback.Invoke(this.mIndex);
	}

	private void BtnCallback_Take(GameObject go)
	{
		// The take button does not take directly. It opens the same detail view as the icon.
		this.BtnCallback_Show(null);
	}
}
