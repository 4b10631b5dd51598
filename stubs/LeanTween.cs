// Stand-in for LeanTween, which can't be had here: a small replacement, not LeanTween's code.
// A tween moves its value from where it starts to the target over its time, linearly, on the
// engine stand-in's frame loop (a component's Update), lands on the target, then calls onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { easeInOutSine, easeInBack }

public class LTDescr
{
    readonly Action<float> apply;
    readonly float time;
    float elapsed;
    Action onComplete;

    internal LTDescr(Action<float> apply, float time)
    {
        this.apply = apply;
        this.time = time;
    }

    // Easing is linear here.
    public LTDescr setEase(LeanTweenType ease) => this;
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) => this;

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    internal bool Step(float deltaTime)
    {
        elapsed += deltaTime;
        apply(elapsed / time);
        if (elapsed < time) return false;
        onComplete?.Invoke();
        return true;
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween runner;
    readonly List<LTDescr> tweens = new List<LTDescr>();

    static float Lerp(float from, float to, float t) => t >= 1 ? to : from + (to - from) * t;

    static LTDescr Add(LTDescr tween)
    {
        if (!runner)
        {
            GameObject g = new GameObject("~LeanTween");
            DontDestroyOnLoad(g);
            runner = g.AddComponent<LeanTween>();
        }
        runner.tweens.Add(tween);
        return tween;
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = t.localPosition.x;
        return Add(new LTDescr(k => t.localPosition.x = Lerp(from, to, k), time));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.localScale;
        return Add(new LTDescr(k => t.localScale = new Vector3(Lerp(from.x, to.x, k), Lerp(from.y, to.y, k), Lerp(from.z, to.z, k)), time));
    }

    void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.Step(Time.deltaTime)) tweens.Remove(tween);
        }
    }
}
