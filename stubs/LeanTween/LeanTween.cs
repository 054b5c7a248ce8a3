// Stand-in for the LeanTween package: tweens advanced by the engine's frames.
using System;
using UnityEngine;

public class LTDescr
{
    internal float from;
    internal float to;
    internal float time;
    internal float passed;
    internal bool started;
    internal bool pingPong;
    internal Func<float> getter;
    internal Action<float> setter;
    internal Func<bool> alive;

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    internal bool Update()
    {
        if (!alive())
        {
            return false;
        }
        if (!started)
        {
            started = true;
            from = getter();
        }
        passed += Time.deltaTime;
        float ratio;
        if (pingPong)
        {
            float t = time > 0f ? passed % (2f * time) / time : 0f;
            ratio = t <= 1f ? t : 2f - t;
        }
        else
        {
            ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        }
        setter(Mathf.Lerp(from, to, ratio));
        return pingPong || ratio < 1f;
    }
}

public static class LeanTween
{
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        var tween = new LTDescr
        {
            to = to,
            time = time,
            getter = () => canvasGroup.alpha,
            setter = a => canvasGroup.alpha = a,
            alive = () => canvasGroup != null
        };
        FrameLoop.EveryFrame(tween.Update);
        return tween;
    }
}
