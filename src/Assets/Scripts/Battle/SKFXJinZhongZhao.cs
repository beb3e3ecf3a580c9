using UnityEngine;

// Golden bell: a buff kept until removed; rings (PlayBlock) when it blocks a hit.
public class SKFXJinZhongZhao : SKFXParticle {

  public float mBlockTime = 0.5f;

  public void PlayBlock() {
    PlayAction("block", mBlockTime);
  }
}
