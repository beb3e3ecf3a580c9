/// <summary>
/// K platform config.
/// </summary>
using UnityEngine;
using LitJson;
using SimpleJSON;

/// <summary>
/// Static server settings. Both fields stay null until something assigns them.
/// </summary>
public class KPlatformConfig {
	public static string SERVER_ADDRESS;
	
	public static string SERVER_DOWNLOAD_FILE;
	
}
