/*
 * Sets FadeManager's color for one fade clip: the mixer multiplies clip time by the cached inverse
 * duration to get a fraction for UpdateSystemFade, and pausing or ending applies endColor.
 */
using UnityEngine;
using UnityEngine.Playables;
using System;

/// <summary>
/// システムフェードトラックのPlayableBehaviour。フェード色を更新する。
/// </summary>
[Serializable]
public class SystemFadeBehaviour : PlayableBehaviour
{
    public float inverseDuration;
    public Color startColor = new Color(0f, 0f, 0f, 0f);
    public Color endColor = new Color(0f, 0f, 0f, 1f);

    public override void OnPlayableCreate(Playable playable)
    {
    }

    public override void OnGraphStart(Playable playable)
    {
        double duration = playable.GetDuration();

        if (Mathf.Approximately((float)duration, 0f))
        {
            throw new UnityException("A TransformTween cannot have a duration of zero.");
        }

        // E.g. a 0.5 s clip gives 2, so 0.25 s in the fade is halfway; zero is rejected above
        // because the reciprocal would be infinite.
        inverseDuration = 1.0f / (float)duration;
    }

    /// <summary>
    /// ここで最後にフェードの終了色を設定して終了
    /// </summary>
    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        FadeManager.UpdateColor(Color.Lerp(startColor, endColor, 1.0f));
    }

    public void UpdateSystemFade(float normalisedTime)
    {
        FadeManager.UpdateColor(Color.Lerp(startColor, endColor, normalisedTime));
    }
}
