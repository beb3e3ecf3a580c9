// Stands in for the CameraFade plug-in: a full-screen overlay colour that fades to a target over frames, then calls back.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    Color mOverlayColor = new Color(0f, 0f, 0f, 0f);
    Color mFromColor;
    Color mTargetColor;
    float mFadeTime;
    float mElapsed;
    bool mFading;
    Action mOnFinish;

    public void SetScreenOverlayColor(Color color)
    {
        mOverlayColor = color;
    }

    public void StartFade(Color target, float time)
    {
        StartFade(target, time, null);
    }

    public void StartFade(Color target, float time, Action onFinish)
    {
        mFromColor = mOverlayColor;
        mTargetColor = target;
        mFadeTime = time;
        mElapsed = 0f;
        mOnFinish = onFinish;
        mFading = true;
    }

    void Update()
    {
        if (!mFading) return;
        mElapsed += Time.deltaTime;
        float t = mFadeTime <= 0f ? 1f : Math.Min(mElapsed / mFadeTime, 1f);
        mOverlayColor = new Color(
            mFromColor.r + (mTargetColor.r - mFromColor.r) * t,
            mFromColor.g + (mTargetColor.g - mFromColor.g) * t,
            mFromColor.b + (mTargetColor.b - mFromColor.b) * t,
            mFromColor.a + (mTargetColor.a - mFromColor.a) * t);
        if (t < 1f) return;

        mFading = false;
        // A fade that ends clear leaves nothing to draw: the overlay object goes.
        if (mOverlayColor.a <= 0f) Destroy(gameObject);
        Action onFinish = mOnFinish;
        mOnFinish = null;
        if (onFinish != null) onFinish();
    }
}
