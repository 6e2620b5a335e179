// Stand-in for LeanTween: value and scale tweens, advanced linearly each frame, ending on the
// target; a tween ends with its object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr {
    internal GameObject target;
    internal float from;
    internal float to;
    internal float time;
    internal float passed;
    internal Vector3 scaleFrom;
    internal Vector3? scaleTo;
    internal Action<float> onUpdate;

    public LTDescr setOnUpdate(Action<float> onUpdate) {
        this.onUpdate = onUpdate;
        return this;
    }

    /// Returns false once it has reached its target.
    internal bool Advance(float deltaTime) {
        passed += deltaTime;
        float t = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
        if (scaleTo.HasValue) {
            target.transform.localScale = Vector3.Lerp(scaleFrom, scaleTo.Value, t);
        }
        onUpdate?.Invoke(from + (to - from) * t);
        return t < 1;
    }
}

public static class LeanTween {
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr value(GameObject gameObject, float from, float to, float time) {
        var tween = new LTDescr { target = gameObject, from = from, to = to, time = time };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
        var tween = new LTDescr { target = gameObject, time = time, scaleFrom = gameObject.transform.localScale, scaleTo = to };
        tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// Tweens in this stub move only when the host calls this with a frame's time; real LeanTween
    /// advances its tweens by itself each frame.
    /// </summary>
    internal static void Advance(float deltaTime) {
        foreach (LTDescr tween in tweens.ToArray()) {
            if (tween.target == null || !tween.Advance(deltaTime)) {
                tweens.Remove(tween);
            }
        }
    }
}
