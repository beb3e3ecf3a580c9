/// <summary>
/// K net action sender.
/// </summary>
using UnityEngine;
using System.Text;
using SimpleJSON;

/// <summary>
/// Holds one outgoing request: action id, character uid and a payload string that is spliced into
/// the body unescaped, so it must already be JSON text.
/// </summary>
public class KNetActionSender {
	public NetAction	netActionID;
	public string 		netActionData;
	public long			char_uid;

	public KNetActionSender(long char_uid, NetAction netActionID, string netActionData) {
		this.char_uid		= char_uid;
		this.netActionID 	= netActionID;
		this.netActionData 	= netActionData;
	}
	
	/// <summary>
	/// Concatenates the header text, a comma, the "data" key, the payload and a final closing
	/// brace; that last brace closes the object the header text opens.
	/// </summary>
	public string GetPostData() {
		StringBuilder allDataSB = new StringBuilder();
		
		JSONClass headData = new JSONClass();
		
		headData["_nid"].AsInt 			= (int)netActionID;
		headData["_char_uid"].AsLong	= char_uid;
		headData["_pro_ver"] 			= KCoreManager.GetInst().mProgramVersion;
		headData["_res_ver"] 			= KCoreManager.GetInst().mResVersion;
		headData["_login_token"].AsInt 	= KCoreManager.GetInst().mLoginToken;
		headData["_server_ts"].AsInt	= ValvaVio_Caches.sGetServerTS();
		headData["_platform_"]  		= KCoreManager.sGetPlatformStr();

		string deviceID = SystemInfo.deviceUniqueIdentifier;
		
		// Devices that report an empty id are sent as "0".
		if (string.IsNullOrEmpty(deviceID))
		{
			deviceID = "0";
		}
		
		headData["_device_id"] 	= deviceID;
		
		allDataSB.Append(headData._ToJsonString(false));
		//有时客户端在某个状态下发送空的数据包,在xx_xxx内部实现,生成的Data部分是null,所以进行处理
		allDataSB.Append(",");
		allDataSB.Append("\"data\":");
		bool isNoDataType = true;
		// Whitespace-only payloads count as empty, e.g. "  " is replaced by the placeholder object
		// from CreateNullData.
		if (netActionData != null && (!string.IsNullOrEmpty(netActionData.Trim())))
		{
			allDataSB.Append(netActionData);
			isNoDataType = false;
		}
		if (isNoDataType)
		{
			Debug.Log("!!Update Data Set null");
			allDataSB.Append(CreateNullData());
		}
		allDataSB.Append("}");
		return allDataSB.ToString();
	}
	
	/// <summary>
	/// Placeholder payload with _up_null set to 1, so the data member is never left empty.
	/// </summary>
	private string CreateNullData() {
		JSONClass headData = new JSONClass();
		
		headData["_up_null"].AsInt	= 1;
		
		return headData.ToJsonString();
	}
}
