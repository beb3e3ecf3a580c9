/*
 * Collects an account name and a new password typed twice, checks them locally, and sends a
 * CHANGE_PASSWORD request through the shared connect panel. On a reply it stores the account and
 * password the server returned in PlayerPrefs and sets the core manager's random-account flag to
 * 2, which the charge panel checks against 1 before opening a change-password sub panel. The panel
 * is shown through OpenPanel and hidden through ClosePanel, which also runs the caller's close
 * callback.
 */
using System;
using UnityEngine;

public class KChangePassword : MonoBehaviour,KSubPanelBase
{
	private UIInput input_RegisterPass1;
	private UIInput input_RegisterPass2;
	private UIInput input_Acc;
	
	public KConnectPanel mConnectPanel;
	
	
	private void Start ()
	{
		// Controls are found by child name under Anchor/offset, so renaming any of them in the
		// scene leaves a null reference here.
		Transform offset = transform.FindChild ("Anchor").FindChild ("offset").transform;
		
		UIEventListener.Get (offset.FindChild ("Button_Change").gameObject).onClick = BtnCallback_Change;
		UIEventListener.Get (offset.FindChild ("Button_Close").gameObject).onClick = BtnCallback_Close;
		
		input_RegisterPass1 = offset.FindChild ("Input_Pass1").GetComponent<UIInput> ();
		input_RegisterPass2 = offset.FindChild ("Input_Pass2").GetComponent<UIInput> ();
		input_Acc = offset.FindChild ("Input_Acc").GetComponent<UIInput> ();
	}
	
	private void BtnCallback_Change (GameObject go)
	{
		string tmpAcc = input_Acc.label.text;
		// The pattern allows 3 to 11 characters, each a letter, digit or underscore; for example
		// "ab" fails and "ab_1" passes.
		bool isRightAcc = KUtil.RegexCheck (tmpAcc, "^([0-9]|[a-zA-Z]|_){3,11}$");
		
		// Checks run in a fixed order and stop at the first failure, so each case gets its own
		// hint; an empty account would also fail the pattern, but hint 1 is shown because this
		// test comes first.
		if (string.IsNullOrEmpty (tmpAcc)) {
			mConnectPanel.messageDialog.Show (KMulLanguage.sGetText ("S_CHANGE_PASSWORD_HINT_1"));
			return;
		}
		if (!isRightAcc) {
			mConnectPanel.messageDialog.Show (KMulLanguage.sGetText ("S_CHANGE_PASSWORD_HINT_2"));
			return;
		}
		if (string.IsNullOrEmpty (input_RegisterPass1.label.text) || string.IsNullOrEmpty (input_RegisterPass2.label.text)) {
			mConnectPanel.messageDialog.Show (KMulLanguage.sGetText ("S_CHANGE_PASSWORD_HINT_3"));
			return;
		}
		bool right1 = KUtil.RegexCheck (input_RegisterPass1.label.text, "^([0-9]|[a-zA-Z]|_){3,11}$");
		bool right2 = KUtil.RegexCheck (input_RegisterPass2.label.text, "^([0-9]|[a-zA-Z]|_){3,11}$");
		if (!right1 || !right2) {
			mConnectPanel.messageDialog.Show (KMulLanguage.sGetText ("S_CHANGE_PASSWORD_HINT_4"));
			return;
		}
		if (input_RegisterPass1.label.text.CompareTo (input_RegisterPass2.label.text) != 0) {
			mConnectPanel.messageDialog.Show (KMulLanguage.sGetText ("S_CHANGE_PASSWORD_HINT_5"));
			return;
		}
		
		
		// GNID builds the request body from the input fields and NCDCallback handles the reply.
		mConnectPanel.Connect (NetAction.CHANGE_PASSWORD,GNID,NCDCallback);
		
		
		
	}
	private string GNID ()
	{

        // Only the first password is sent; the second one only serves the match check.
        SimpleJSON.JSONClass jsonObj = new SimpleJSON.JSONClass();
        jsonObj ["passwd"] = input_RegisterPass1.label.text;
        jsonObj ["acc"] = input_Acc.label.text;
        return jsonObj.ToJsonString ();
	}
	
	
	private void NCDCallback (LitJson.JsonData jsonData)
	{
		mConnectPanel.mSimpleMessageDialog.SimpleShow (KMulLanguage.sGetText ("S_CHANGE_PASSWORD_HINT_6"));
		ClosePanel ();
		
		
        // Saves the values from the reply, not the typed ones, under the login persist keys.
        PlayerPrefs.SetString (KCoreManager.sGetPersistDataKey (Local_Persist_Key.LOGIN_PASS), jsonData ["new_passwd"].toString ());
        PlayerPrefs.SetString (KCoreManager.sGetPersistDataKey (Local_Persist_Key.LOGIN_ACC), jsonData ["new_acc"].toString ());
		KCoreManager.GetInst ().mRandomAccFlag = 2;
	}
	
	
	private void BtnCallback_Close (GameObject go)
	{
		ClosePanel ();
	}
	
	
	public void OpenPanel (CommCallback closeCallback)
	{
		
		// Outside the own account system the panel stays hidden and the previous close callback is
		// kept.
		if (!XSPlatform_SDK_Manager.sCheckOurAccSystem ()) {
			return;
		}
		mCommCallback = closeCallback;
		
		gameObject.SetActive (true);
	}
	
	
	
	private CommCallback mCommCallback;
	
	/// <summary>
	/// Runs the callback stored by the last OpenPanel on every close, including after a successful
	/// change.
	/// </summary>
	public void ClosePanel ()
	{
		if (mCommCallback != null) {
			mCommCallback ();
		}
		gameObject.SetActive (false);
	}
	
}
