using UnityEngine;

// Thunder cloud: a buff kept over the hero until removed; strikes (PlayThunder) each time it hurts him.
public class SKFXLeiYun : SKFXParticle {

  public float mThunderTime = 0.5f;

  public void PlayThunder() {
    PlayAction("thunder", mThunderTime);
  }
}
