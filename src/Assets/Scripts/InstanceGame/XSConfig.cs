using UnityEngine;

/// <summary>
/// 当前发行平台
/// </summary>
public class XSConfig
{
	// 默认走支付SDK的平台; TestServer 不付费, 只能在测试服上手动切过去
	public static XSPurchaseConfig.Platform sNowPlatform = XSPurchaseConfig.Platform.AnySDK;
}
