using UnityEngine;

/// <summary>
/// 专用于AnySDK回传信息接收的类
/// </summary>
public class AnySDKCallbackManager : MonoBehaviour {

	// Use this for initialization
	void Start () {	
	}
	
    /// <summary>
    /// 退出登陆
    /// </summary>
    /// <param name="str">预留的参数</param>
    public void sLogout(string str) {
        Debug.Log("slogout:" + str);
        // Always returns the player to the login panel, passing the SDK's string through
        // unchanged.
        XSPlatform_SDK_Manager.sLogOut(str, KLoginManager.InitPanel.LOGIN, true);
    }
}
