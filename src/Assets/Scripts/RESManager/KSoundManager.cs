/*
 * Turns all sound on or off: saves the switch in the core manager's persisted data, then sets both
 * the Unity listener volume and the NGUI sound volume to 1 or 0.
 */
using UnityEngine;

public class KSoundManager
{
    public static void SetSoundSwitch(bool flag)
    {
        KCoreManager.GetInst().mSoundSwitch =  flag;
        KCoreManager.GetInst().SavePersistData();
        //MuteSound
        if (flag)
        {
            AudioListener.volume = 1;
            NGUITools.soundVolume = 1;
        }
        else
        {
            AudioListener.volume = 0;
            NGUITools.soundVolume = 0;
        }
    }
}
