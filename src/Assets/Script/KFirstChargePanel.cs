/*
 * Shows the first-recharge gift. OpenPanel fills the award grid from the FIRST_GIFT award entry in
 * the static gift data, and enables the take button only while the character may claim the gift.
 * The charge button swaps to the charge panel, and the take button hands claiming to that panel's
 * first-charge handler, so this panel sends no request itself. Closing runs the stored callback
 * and then hides the panel.
 */
using UnityEngine;

/// <summary>
///  这是给系统模块主面板作为自模块使用的
///  大体上类似于背包面板,有相似的结构
/// </summary>
public class KFirstChargePanel : MonoBehaviour, KSubPanelBase
{
    /// <summary>
    ///  关闭面板
    /// </summary>
    public UIButton mButton_Close;

    public UIButton mButton_Charge;
    
    public UIButton mButton_TakeAward;

    public KAwardGrid mKAwardGrid;
    public GameObject mGo_InvGridBase;



    //当面板关闭后调用
    private CommCallback mCloseCallback;

    #region init Method
    void Awake() {
        //注册事件
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_Charge.gameObject).onClick = BtnCallback_Charge;
        UIEventListener.Get(mButton_TakeAward.gameObject).onClick = BtnCallback_TakeAward;       
    }
    #endregion


    #region Public Method
    /// <summary>
    ///  用于总面板创建打开-设置的参数
    /// </summary>
    /// <param name="closeCallback"> 关闭后会调用</param>
    public void OpenPanel(CommCallback closeCallback)
    {
        this.gameObject.SetActive(true);
        mButton_Charge.KSetButtonLabel(KMulLanguage.sGetText("S_TO_CHARGE_PANEL"));
        this.mCloseCallback = closeCallback;

        string str= KGameData.sJsObjData_CustomGiftData["FIRST_GIFT"]["award"].toString();
        mKAwardGrid.SetData(mGo_InvGridBase, false, str);

        // Hover and press effects on the take button are turned off before UpdateTakeAwardButton
        // sets whether it is enabled.
        mButton_TakeAward.SetEnableMouseHoverOrPress(false);
        //当前角色数据
        UpdateTakeAwardButton();

        // The base grid cell is passed to SetData and then hidden, so only the built award items
        // stay visible.
        mGo_InvGridBase.SetActive(false);
        GetComponent<UIPanel>().Refresh();
    }

    public void UpdateTakeAwardButton()
    {
        mButton_TakeAward.GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_BUTTON_TAKE");

        // Resets the label on every call and enables the button exactly when
        // checkAllowTakeFirstChargeGift allows a claim.
        if (ValvaVio_Caches.sKCharInfo.checkAllowTakeFirstChargeGift())
        {
            mButton_TakeAward.KSetIsEnable(true);
        }
        else { 
            mButton_TakeAward.KSetIsEnable(false);
        }
    }
    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }
    private void BtnCallback_Close(GameObject go)
    {
        //调用回调
        if (mCloseCallback != null)
        {
            // The callback runs before the panel is hidden.
            mCloseCallback(); 
        }
        this.gameObject.SetActive(false);
    }

    private void BtnCallback_Charge(GameObject go)
    {
        // All sub panels, this one included, are closed before the charge panel opens.
        KCoreManager.inst.mMainSceneManager.CloseAllSubPanel();
        KCoreManager.inst.mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.CHARGE);
    }

    private void BtnCallback_TakeAward(GameObject go)
    {
        // Claiming is left entirely to the charge panel's handler, which is called with a null
        // sender.
        KCoreManager.inst.mMainSceneManager.mChargePanel.BtnCallback_TakeFirstChargeAward(null);
    }

    #endregion
}
