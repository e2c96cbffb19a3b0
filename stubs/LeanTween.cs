// Stand-in for the LeanTween tweening library (not the library): the tweens the game calls, linear, advanced each frame by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal UnityEngine.Object target;
    internal float time;
    internal float delay;
    internal bool ignoreTimeScale;
    internal float passed;
    internal bool started;
    internal Action begin;
    internal Action<float> apply;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool ignoreTimeScale)
    {
        this.ignoreTimeScale = ignoreTimeScale;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }
}

public static class LeanTween
{
    private static List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTweenRunner runner;

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0f;
        LTDescr d = Add(canvasGroup, time);
        d.begin = () => from = canvasGroup.alpha;
        d.apply = t => canvasGroup.alpha = from + (to - from) * t;
        return d;
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        LTDescr d = Add(rectTransform, time);
        d.begin = () => from = rectTransform.localScale;
        d.apply = t => rectTransform.localScale = Vector3.Lerp(from, to, t);
        return d;
    }

    public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
    {
        Text text = rectTransform.GetComponent<Text>();
        float from = 0f;
        LTDescr d = Add(text, time);
        d.begin = () => from = text.color.a;
        d.apply = t =>
        {
            Color c = text.color;
            c.a = from + (to - from) * t;
            text.color = c;
        };
        return d;
    }

    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(d => d.target is Component component && component.gameObject == gameObject);
    }

    private static LTDescr Add(UnityEngine.Object target, float time)
    {
        if (!runner)
        {
            runner = new GameObject("LeanTween").AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr();
        d.target = target;
        d.time = time;
        tweens.Add(d);
        return d;
    }

    internal static void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d))
            {
                continue;
            }
            if (!d.target)
            {
                tweens.Remove(d);
                continue;
            }

            float dt = d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (d.delay > 0f)
            {
                d.delay -= dt;
                continue;
            }

            if (!d.started)
            {
                d.begin();
                d.started = true;
            }

            d.passed += dt;
            float t = d.time > 0f ? Math.Min(d.passed / d.time, 1f) : 1f;
            d.apply(t);

            if (t >= 1f)
            {
                tweens.Remove(d);
                if (d.onComplete != null)
                {
                    d.onComplete();
                }
            }
        }
    }
}

internal class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        LeanTween.Update();
    }
}
