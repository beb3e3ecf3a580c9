/*
 * Loads a named asset bundle, or a single asset from inside one, and passes the result to a
 * caller-supplied callback. KCoreManager's flag decides where the bundle comes from: the packaged
 * assets path through WWW, or the download directory as raw bytes turned into a bundle in memory.
 * Both paths end in ProcAsset, which calls the callback and then unloads the bundle. The two
 * callback fields are shared state, so only the callback from the latest Load call is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KAssetsLoader : MonoBehaviour
{
	private const int WWW_VERSION = 1;
	public const string DEFAULT_AB_FILE_SUFFIX_NAME = "ab";
	private LoadAssetBundleProc loadAssetBundleProc;
	private LoadAssetBundleFileProc loadAssetBundleFileProc;

	/************************************************************************/
	/* 加载AssetBundle or File的入口                                        */
	/************************************************************************/
	public bool LoadAssetBundle(string fileName, LoadAssetBundleProc procMethod)
	{
		// Clearing the other callback keeps ProcAsset from calling a callback left over from an
		// earlier load of the other kind.
		loadAssetBundleFileProc = null;
		loadAssetBundleProc = procMethod;
		// 根据资源名称获取其所在包
		int abFlag = KCoreManager.GetInst().GetAssetBundleFlag(fileName);
		// -1 means the name is unknown: nothing is started and false is returned. 0 means the file
		// is in the program package, and any other value means the download directory.
		if (abFlag != -1)
		{ 
			// 开始执行加载
			StartCoroutine(StartLoad(fileName, abFlag == 0, false));
		}
		return abFlag != -1;
	}

	public bool LoadAssetFile(string fileName, LoadAssetBundleFileProc procMethod)
	{
		loadAssetBundleProc = null;
		loadAssetBundleFileProc = procMethod;

		// 根据资源名称获取其所在包
		int abFlag = KCoreManager.GetInst().GetAssetBundleFlag(fileName);
		if (abFlag != -1)
		{
			// 开始执行加载
			StartCoroutine(StartLoad(fileName, abFlag == 0, true));
		}

		return abFlag != -1;
	}

	/************************************************************************/
	/* loadAssetBundle工作函数                                              */
	/************************************************************************/
	IEnumerator StartLoad(string abFile, bool inPacket, bool isFile)
	{
		// inPacket is true only when the flag was 0.
		if (inPacket)
		{ 
			// 程序包中
			if (!isFile)
			{ 
				Debug.Log("0.In Packet Dir..  Load Assetbundle :" + abFile);
			}
			else
			{
				Debug.Log("0.In Packet Dir..  Load File :" + abFile);
			}
			
			string path = SKUtils.GetAssetsPath(abFile);
			// On failure the error is logged and the coroutine ends without calling any callback.
			WWW www = WWW.LoadFromCacheOrDownload(path, WWW_VERSION);
			yield return www;
			if (null != www.error)
			{ 
				Debug.LogWarning("Can't Load File from packet : " + abFile + ", err msg:" + www.error);
				yield break;
			}

			// 开始处理ab中的资源
			ProcAsset(abFile, www.assetBundle, isFile);
		}
		else
		{
			byte[] bb = null;
			// 下载目录 
			if (!isFile)
			{
				Debug.Log("1.In Download Dir..  Load Assetbundle :" + abFile);
			}
			else
			{
				Debug.Log("1.In Download Dir..  Load File :" + abFile);
			}
			// The bytes are read at once, so yielding the array afterwards only holds the
			// coroutine for one frame.
			bb = KUtil.LoadFileBytes(abFile);
			yield return bb;

			if (bb != null)
			{
				// 加载数据压缩包
				AssetBundleCreateRequest abcr = AssetBundle.CreateFromMemory(bb);
				// The request is yielded so the bundle finishes building before ProcAsset reads
				// abcr.assetBundle.
				yield return abcr;

				if (null != abcr)
				{
					// 开始处理ab中的资源
					ProcAsset(abFile, abcr.assetBundle, isFile);
				}
				else
				{
					Debug.LogWarning("Create AssetBundle Request Err = Null!");
				}
			}
			else
			{
				Debug.LogWarning("Load File Bytes Err = Null! ");
			}
		}

		yield break;
	}

	public void ProcAsset(string abFile, AssetBundle ab, bool isFile)
	{
		if (isFile)
		{
			int _end_len = abFile.Length;
			int _from_len = abFile.LastIndexOf("/") + 1;
			// Takes the text after the last '/' and drops the ".ab" suffix; for "ui/login.ab",
			// Length is 11 and the start is 3, so 11 - 3 - 2 - 1 = 5 characters give "login". The
			// asset is then loaded under that name.
			string _fileName = abFile.Substring(_from_len, _end_len - _from_len - DEFAULT_AB_FILE_SUFFIX_NAME.Length - 1);
			UnityEngine.Object txtObj = ab.Load(_fileName);

			if (null != loadAssetBundleFileProc)
			{
				loadAssetBundleFileProc(txtObj);
			}
			else
			{
				Debug.LogWarning("1.Not set Proc Method!");
			}
		}
		else
		{
			// 设置游戏状态
			if (null != loadAssetBundleProc)
			{
				loadAssetBundleProc(ab);
			}
			else
			{
				Debug.LogWarning("2.Not set Proc Method!");
			}
		}

		// 释放资源索引
		ab.Unload(false);

		// 释放内存数据
		// 卸载assets
		Resources.UnloadUnusedAssets();
		// 卸载系统垃圾
		System.GC.Collect();
	}

}
