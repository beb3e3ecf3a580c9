/*
 * Sends one action to the server as a coroutine and passes the parsed JSON reply, or a made-up
 * error object, to a callback. StartConnect posts the action's data as form field "d" with a
 * timestamp, encoding it first when compression is on. It waits for the response and maps network,
 * HTTP 500 and parse failures to GetConnectErrorData results. The result then goes to the cache
 * and the callback. sIsWWWLoadOver is true only from the response's arrival until the callback
 * returns.
 */
using UnityEngine;
using System;
using System.Collections;

public class KConnectManager {

	public static bool sIsWWWLoadOver = false; 

	public KConnectManager()
	{
	}
	
	public static IEnumerator StartConnect(KNetActionSender netAction, ConnectedCallBack callBack)
	{
		sIsWWWLoadOver = false; 
		
		LitJson.JsonData result = null;
		
		if ( Application.internetReachability == NetworkReachability.NotReachable )
		{
			result = GetConnectErrorData( KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST );
		}
		else
		{
			string uploadData = netAction.GetPostData();
			Debug.Log("Upload ActionName : " + netAction.netActionID + ", Json : " + uploadData);
			if( KDebug.USE_ZIP_COMPRESS){
				uploadData = XSDataUtil.sEncodeServerNetData( uploadData );
				
			}
			WWWForm form = new WWWForm();
			form.AddField("d", uploadData, System.Text.Encoding.UTF8);
			form.AddField("_t",KDateUtil.sGetNowTimestamp());
			
			WWW www = new WWW( KPlatformConfig.SERVER_ADDRESS +"newjsp.jsp", form);
			
			yield return www;
			
			
			sIsWWWLoadOver = true;
			
			if ( www.error != null )
			{
				Debug.Log( "www err:" + www.error ); 
				// The 500 case is chosen by a substring match on the error text; any other failure
				// gets the generic cannot-connect hint.
				if( www.error.Contains("500") )
				{
					result = GetConnectErrorData( KMulLanguage.sGetText("S_CONNECT_ERROR_500"));
				}
				else
				{
					result = GetConnectErrorData( KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST);
				}
			}
			else
			{
				try
				{				
					string rtvStr = www.text;
					if( KDebug.USE_ZIP_COMPRESS){
						rtvStr = XSDataUtil.sDecodeClientNetData( rtvStr );
						result = LitJson.JsonMapper.ToObject(rtvStr);

						if( null == result){

							// If the decoded text parses to null, every literal "null" becomes the
							// string "abc" and parsing is retried.
							rtvStr = rtvStr.Replace( "null", "\"abc\"");

							result = LitJson.JsonMapper.ToObject(rtvStr);
						}
					}
					else
						result = LitJson.JsonMapper.ToObject(rtvStr);

				}
				catch(Exception e)
				{
					Debug.Log("ResultString:" + www.text);
					Debug.Log(e.ToString());
					result =  GetConnectErrorData(KMulLanguage.sGetText("S_CONNECT_ERROR_573") );
				}
			}
			
		}

		// Error objects reach the cache too, before the callback sees them.
		ValvaVio_Caches.sInitCacheData( result);
		yield return callBack;
		callBack(result);
		sIsWWWLoadOver = false;
		
	}

	// 当连接发生错误时, 生成一个错误数据, 查看的地方逻辑不必写得那麽罗嗦
	public static LitJson.JsonData GetConnectErrorData(string errorMessage)
	{
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass(); 
		// Code 7 marks a locally generated connection error.
		jsonClass["err_code"].AsInt = 7; 
		jsonClass["err_message"] = errorMessage;

		return LitJson.JsonMapper.ToObject( jsonClass.ToJsonString() ); 
	} 
}
