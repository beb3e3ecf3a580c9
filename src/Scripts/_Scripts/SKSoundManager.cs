/*
 * Plays background music and indexed sound effects through a static instance set by sInitInstance.
 * The static methods do nothing while that instance is null, including after sRelease clears it.
 */
using UnityEngine;

public class SKSoundManager : MonoBehaviour {

	public AudioSource 		bgm;
	public AudioSource[] 	seArr;

	//singleton
	private static SKSoundManager _inst;

	public void Release()
	{
		seArr = null;
	}

	public void PlaySE(int id)
	{
		// Skips the call after Release, for ids at or beyond the array length, and for empty
		// slots.
		if (seArr == null || id >= seArr.Length || seArr[id] == null)
		{
			return;
		}
		seArr[id].Play();
	}

	public void BgmStop()
	{
		if (bgm != null)
		{
			bgm.Stop();
		}
	}

	public void BgmStart()
	{
		if (bgm != null)
		{
			bgm.PlayDelayed(1f);
		}
	}

	public static void sInitInstance(SKSoundManager inst)
	{
		_inst = inst;
	}

	public static void sRelease()
	{
		if (_inst != null)
		{
			_inst.Release();
			_inst = null;
		}
	}

	public static void sPlaySE(BattleSE se)
	{
		if (_inst != null)
		{
			_inst.PlaySE((int)se);
		}
	}

	public static void sBgmStop()
	{
		if (_inst != null)
		{
			_inst.BgmStop();
		}
	}

	public static void sBgmStart()
	{
		if (_inst != null)
		{
			_inst.BgmStart();
		}
	}

}
