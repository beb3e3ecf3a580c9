/*
 * Holds the player character's summary fields parsed from server JSON and pushes changes to a
 * bound info panel. InitByJsonData copies each key that is present and leaves fields unchanged
 * when a key is missing. It gates the tutorial step so that after the first load only listed steps
 * replace it, then calls UpdateComponets to refresh mCharInfoPanel when one is attached. The
 * first-charge helpers read two entries of the array that KDataUtil.sDecodeIntData returns for
 * mFirstCharge.
 */
using System;
using System.Net.Sockets;
using UnityEngine;

using LitJson;


public class KCharInfo : KCacheBase
{
    /// <summary>
    /// Indexes into the flag array decoded from mFirstCharge: 31 marks the first-charge gift as
    /// taken, and 30 (below) marks that a first charge was made.
    /// </summary>
    public const int FIRST_CHARGE_GIFT_TAKED_IDX = 31;
    public const int FIRST_CHARGE_CHARGED = 30;


    public string mNickName;
    public int mVipLevel;
    /// <summary>
    /// -1 means no step has been loaded yet; InitByJsonData uses this to accept the first step
    /// value unconditionally.
    /// </summary>
    public int mStep = -1;
    public int mPackageNum;
    public int mFirstCharge;
    public string mWinRoar = "-1";


    /// <summary>
    /// For updating showing info 
    /// </summary>
    public KCharInfoPanelManager mCharInfoPanel;

    /// <summary>
    /// Every key is optional and an absent key keeps the current field value, so partial server
    /// updates can be applied repeatedly to the same instance.
    /// </summary>
    public void InitByJsonData(LitJson.JsonData jsonData)
    {
        string key;
        key = "nick_name";
        if (jsonData.Contains(key))
        {
            this.mNickName = jsonData[key].toString();
        }

        key = "vip_level";
        if (jsonData.Contains(key))
        {
            this.mVipLevel = jsonData[key].toInt();
        }

        key = "step";
        if (jsonData.Contains(key))
        {
            //首次是初始化的作用
            if (mStep < 0)
            {
                mStep = jsonData[key].toInt();
            }
            else
            {
				//只有这几个跳转的可以立即步骤，其它的需要等待步骤教程界面才跳转（主要是系统升级才跳）
                bool allowUpdate = false;
                // Later updates are filtered: the incoming value is cast to the tutorial enum and
                // only the steps listed below replace mStep, so a step not in this list leaves
                // mStep at its old value.
                KNewbieTeachManager.KNewbieTeach newStepType = (KNewbieTeachManager.KNewbieTeach)jsonData[key].toInt();
                switch (newStepType)
                {
                    case KNewbieTeachManager.KNewbieTeach.New_ClickEliteStage:
                    case KNewbieTeachManager.KNewbieTeach.New_EliteStageDone:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickArena:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopForSecondHero:
                    case KNewbieTeachManager.KNewbieTeach.New_PetDone:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickMineArea:
                    case KNewbieTeachManager.KNewbieTeach.New_RefreshSkillClickAttribute:
                    case KNewbieTeachManager.KNewbieTeach.New2_ClickMoneyTree: //5步教程钱树之前多了People功能
                    case KNewbieTeachManager.KNewbieTeach.New_RefreshClickForge:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickPurgatory:
                    case KNewbieTeachManager.KNewbieTeach.New_Teach_End:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickSkill:
                    case KNewbieTeachManager.KNewbieTeach.New_Treasure_Use:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickLotteryPanel:
                    //quest
                    case KNewbieTeachManager.KNewbieTeach.New2_ClickGiftHintMark:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickInvtoryIconForHeroUp:
                    case KNewbieTeachManager.KNewbieTeach.New_HardModeClickStage:
                    //rob for aoyi
                    case KNewbieTeachManager.KNewbieTeach.New_ClickRobAoYiClip:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickForge:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickLotteryForPet:
                    case KNewbieTeachManager.KNewbieTeach.New_ClickPetHouse:
                        allowUpdate = true;
                        break;
                    default:
                        break;
                }

                if (allowUpdate)
                {
                    mStep = jsonData[key].toInt();
                }
            }
        }

        key = "package_num";
        if (jsonData.Contains(key))
        {
            this.mPackageNum = jsonData[key].toInt();
        }

        key = "first_charge";
        if (jsonData.Contains(key))
        {
            this.mFirstCharge = jsonData[key].toInt();
        }

        key = "win_roar";
        if (jsonData.Contains(key))
        {
            mWinRoar = jsonData[key].toString();
        }

        // Runs after every parse, even if no key matched, so a bound panel always re-reads the
        // current fields.
        UpdateComponets();
    }

    public override void UpdateComponets()
    {
        if (mCharInfoPanel != null)
        {
            mCharInfoPanel.InitByCharData();
        }
    }

    /// <summary>
    /// Drops only the panel reference; the parsed data stays, and later parses skip the refresh
    /// until a new panel is assigned.
    /// </summary>
    public override void ClearAssignGameObject()
    {
        mCharInfoPanel = null;
    }

    /// <summary>
    /// True when index 31 of the decoded flags is set, whether or not index 30 is.
    /// </summary>
    public bool checkTakedFirstChargeGift()
    {
        bool[] takedFlags = KDataUtil.sDecodeIntData(mFirstCharge);
        if (takedFlags[FIRST_CHARGE_GIFT_TAKED_IDX])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when index 30 is set and index 31 is not; for example 30=true, 31=false gives
    /// true, while 30=true, 31=true gives false.
    /// </summary>
    public bool checkAllowTakeFirstChargeGift()
    {
        bool[] takedFlags = KDataUtil.sDecodeIntData(mFirstCharge);
        if (!takedFlags[FIRST_CHARGE_GIFT_TAKED_IDX] && takedFlags[FIRST_CHARGE_CHARGED])
        {
            return true;
        }
        return false;
    }

}
