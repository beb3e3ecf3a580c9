using UnityEngine;

abstract public class SKFXBase : MonoBehaviour {

  abstract public void Play(int camptype = SKDefHero.CAMP_PLAYER0, SKFXTriggerDelegate trigger_delegate = null);
  abstract public void Stop();
  abstract public void UpdateFrame();
  abstract public bool IsActive();
  abstract public void Release();
  abstract public void Restart();
  abstract public void RegisterTrigger(SKFXTriggerDelegate trigger_delegate);
  

}
