// Replacement for the DOTween tweening library (DG.Tweening): tweens that really run, advanced by
// the stand-in engine every frame on scaled time (unscaled with SetUpdate(true)), with delay,
// loops, relative and speed-based values, eases and callbacks. Only what src calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// The getter and setter delegates are declared in DG.Tweening in this stub, while DOTween
    /// declares them in DG.Tweening.Core.
    /// </summary>
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// This stub has only Restart and Yoyo, while DOTween also offers an Incremental loop type.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }

    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.Unset;
        internal AnimationCurve easeCurve;
        internal float overshoot = 1.70158f;
        internal float period;
        internal bool independentUpdate;
        internal bool relative;
        internal bool speedBased;
        internal float speed;
        internal bool autoKill = true;
        internal bool playing = true;
        internal bool killed;
        internal bool started;
        internal bool completed;
        internal TweenCallback onStart, onStepComplete, onComplete;

        float delayElapsed;
        float position;
        int completedLoops;
        bool rewound;

        // Reads the start value (once), works out relative and speed-based values.
        internal abstract void Startup();
        internal abstract void Apply(float easedPosition);
        internal abstract bool TargetDestroyed();

        internal void Advance(float deltaTime)
        {
            if (!playing || killed || completed) return;
            if (TargetDestroyed()) { killed = true; return; }
            deltaTime *= timeScale;
            if (delayElapsed < delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay) return;
                deltaTime = delayElapsed - delay;
            }
            if (!started)
            {
                started = true;
                Startup();
                if (onStart != null) onStart();
                if (killed) return;
            }
            position += deltaTime;
            while (true)
            {
                if (position < duration)
                {
                    Apply(Evaluate(position));
                    return;
                }
                Apply(Evaluate(duration));
                completedLoops++;
                rewound = false;
                if (onStepComplete != null) onStepComplete();
                if (killed || rewound) return;
                if (loops != -1 && completedLoops >= loops)
                {
                    Complete();
                    return;
                }
                position -= duration;
                if (duration <= 0f) position = 0f;
            }
        }

        // Yoyo plays every other loop backwards.
        float Evaluate(float atPosition)
        {
            float t = duration <= 0f ? 1f : Mathf.Clamp01(atPosition / duration);
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) t = 1f - t;
            return ease == Ease.INTERNAL_Custom && easeCurve != null ? easeCurve.Evaluate(t) : EaseCurves.Evaluate(ease, t, overshoot, period);
        }

        internal void Complete()
        {
            if (completed) return;
            completed = true;
            playing = false;
            if (onComplete != null) onComplete();
            if (autoKill) killed = true;
        }

        // Back to the start values, playing.
        internal void Rewind()
        {
            position = 0f;
            completedLoops = 0;
            rewound = true;
            completed = false;
            killed = false;
            if (started) Apply(Evaluate(0f));
        }

        internal void Restart(bool includeDelay)
        {
            Rewind();
            if (includeDelay) delayElapsed = 0f;
            playing = true;
            if (!DOTween.tweens.Contains(this)) DOTween.tweens.Add(this);
        }

        internal void GotoEnd()
        {
            if (!started) { started = true; Startup(); }
            Apply(Evaluate(duration));
            Complete();
        }
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
        public abstract Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false);
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration, bool snapStartValue = false);
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f);
    }

    // A tween of one value between a start read from the getter and an end value.
    public sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly Func<T, T, float> distance;
        internal T startValue, endValue;
        // Works out the end value from the start value that was read (the Fast rotations).
        internal Func<T, T, T> onStartValue;
        bool startValueSet;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, float> distance)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            this.distance = distance;
        }

        internal override bool TargetDestroyed()
        {
            UnityEngine.Object o = target as UnityEngine.Object;
            return target != null && o == null;
        }

        internal override void Startup()
        {
            if (!startValueSet) startValue = getter();
            startValueSet = true;
            if (relative && add != null) { endValue = add(startValue, endValue); relative = false; }
            if (onStartValue != null) { endValue = onStartValue(startValue, endValue); onStartValue = null; }
            if (speedBased && distance != null) { speed = duration; speedBased = false; }
            FitDuration();
        }

        // A speed-based tween lasts as long as its distance takes at its speed.
        void FitDuration()
        {
            if (speed > 0f) duration = distance(startValue, endValue) / speed;
        }

        internal override void Apply(float easedPosition)
        {
            setter(lerp(startValue, endValue, easedPosition));
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            startValue = (T)newStartValue;
            startValueSet = true;
            if (newDuration > 0f) duration = newDuration;
            else if (started) FitDuration();
            Rewind();
            return this;
        }

        public override Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false)
        {
            endValue = (T)newEndValue;
            if (snapStartValue) { startValue = getter(); startValueSet = true; }
            if (started) FitDuration();
            Rewind();
            return this;
        }

        public override Tweener ChangeEndValue(object newEndValue, float newDuration, bool snapStartValue = false)
        {
            ChangeEndValue(newEndValue, snapStartValue);
            if (newDuration > 0f) duration = newDuration;
            return this;
        }

        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f)
        {
            endValue = (T)newEndValue;
            return ChangeStartValue(newStartValue, newDuration);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            // Every tween here advances from the host's update event, unlike DOTween, which runs
            // its tweens from the update loop of a component on an object it creates in the scene.
            Host.Updating += Step;
            Host.Resetting += () => tweens.Clear();
        }

        static void Step(float scaledDeltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                try
                {
                    t.Advance(t.independentUpdate ? unscaledDeltaTime : scaledDeltaTime);
                }
                catch (Exception e)
                {
                    t.killed = true;
                    Host.LogException(e);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static T Add<T>(T tween, object target) where T : Tween
        {
            tween.target = target;
            tweens.Add(tween);
            return tween;
        }

        internal static TweenerCore<float> Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, object target = null)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => Mathf.Abs(b - a)), target);
        }

        internal static TweenerCore<Vector3> Vector(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, object target)
        {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b, Vector3.Distance), target);
        }

        internal static TweenerCore<Color> Color(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, object target = null)
        {
            return Add(new TweenerCore<Color>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, null), target);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Float(getter, setter, endValue, duration);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b, (a, b) => Math.Abs(b - a)), null);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Color(getter, setter, endValue, duration);
        }

        // The setter-only form: from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Float(() => startValue, setter, endValue, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.ease = Ease.INTERNAL_Custom;
            t.easeCurve = animCurve;
            return t;
        }

        // For the Flash eases the amplitude counts the flashes and the period weights them.
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.overshoot = amplitude;
            t.period = period;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        // Does nothing on a null tween; with complete, the tween first jumps to its end.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.GotoEnd();
            t.killed = true;
        }

        public static void TogglePause(this Tween t)
        {
            if (t == null || t.killed) return;
            t.playing = !t.playing;
        }
    }
}
