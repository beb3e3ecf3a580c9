using UnityEngine;
using System.Collections;

// Loader of the test battle scene (_SKTestScene): nothing to fetch, it only frees what the battle left.
public class SKTestLoad : KLoadingDataLoader
{
	bool mIsFinished = false;
	int mLoadPercent = 0;

	public IEnumerator StartLoad(MonoBehaviour mono)
	{
		mLoadPercent = 50;
		Resources.UnloadUnusedAssets();
		yield return null;
		mLoadPercent = 100;
		mIsFinished = true;
	}

	public bool IsFinished()
	{
		return mIsFinished;
	}

	public int GetLoadPercent()
	{
		return mLoadPercent;
	}
}
