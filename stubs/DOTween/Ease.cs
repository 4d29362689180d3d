// Replacement for DOTween's Ease enum and its curves: the standard easing equations (sine, quad,
// cubic, quart, quint, expo, circ, elastic, back, bounce) and the Flash eases. Unset means the
// default ease, OutQuad; INTERNAL_Custom means the tween's AnimationCurve.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
        INTERNAL_Zero, INTERNAL_Custom
    }

    internal static class EaseCurves
    {
        const float HalfPi = Mathf.PI / 2f;

        // t in [0, 1] to the eased position; overshoot is Back's overshoot, Elastic's amplitude
        // and the Flash eases' number of flashes; period is Elastic's period and the Flash weight.
        internal static float Evaluate(Ease ease, float t, float overshoot, float period)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * HalfPi);
                case Ease.OutSine: return Mathf.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad: return In(t, 2);
                // Unset always eases as OutQuad in this stub, whereas DOTween gives new tweens
                // DOTween.defaultEaseType, which is OutQuad unless changed.
                case Ease.Unset:
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return t == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t == 0f || t == 1f) return t;
                    return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InElastic: return 1f - OutElastic(1f - t, overshoot, period);
                case Ease.OutElastic: return OutElastic(t, overshoot, period);
                case Ease.InOutElastic:
                    return t < 0.5f ? 0.5f * (1f - OutElastic(1f - 2f * t, overshoot, period)) : 0.5f + 0.5f * OutElastic(2f * t - 1f, overshoot, period);
                case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((overshoot + 1f) * u + overshoot) + 1f; }
                case Ease.InOutBack:
                    {
                        float s = overshoot * 1.525f;
                        if (t < 0.5f) { float u = 2f * t; return 0.5f * u * u * ((s + 1f) * u - s); }
                        float v = 2f * t - 2f;
                        return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
                    }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f + 0.5f * OutBounce(2f * t - 1f);
                case Ease.Flash: return Flash(t, overshoot, period, 0);
                case Ease.InFlash: return Flash(t, overshoot, period, 1);
                case Ease.OutFlash: return Flash(t, overshoot, period, 2);
                case Ease.InOutFlash: return Flash(t, overshoot, period, 3);
                case Ease.INTERNAL_Zero: return 1f;
                default: return t;
            }
        }

        static float In(float t, int power) { return Mathf.Pow(t, power); }

        static float Out(float t, int power) { return 1f - Mathf.Pow(1f - t, power); }

        static float InOut(float t, int power)
        {
            return t < 0.5f ? Mathf.Pow(2f, power - 1) * Mathf.Pow(t, power) : 1f - Mathf.Pow(-2f * t + 2f, power) / 2f;
        }

        static float OutElastic(float t, float amplitude, float period)
        {
            if (t <= 0f || t >= 1f) return Mathf.Clamp01(t);
            if (period <= 0f) period = 0.3f;
            float a = Mathf.Max(amplitude, 1f);
            float s = period / (2f * Mathf.PI) * (float)Math.Asin(1f / a);
            return a * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / period) + 1f;
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        // The value goes to the end and back once per flash, so that it blinks `flashes` times,
        // and ends at the end. The period, from -1 to 1, leans the flashes toward the start or the
        // end value; In/Out/InOut fade the blinking in, out, or both across the tween.
        static float Flash(float t, float flashes, float period, int mode)
        {
            if (t >= 1f) return 1f;
            int count = Mathf.Max(1, Mathf.RoundToInt(flashes));
            float phase = t * count;
            float wave = 0.5f - 0.5f * Mathf.Cos(2f * Mathf.PI * (phase - (float)Math.Floor(phase)));
            float weight = Mathf.Clamp(period, -1f, 1f);
            wave = weight >= 0f ? wave + (1f - wave) * weight * t : wave * (1f + weight * t);
            float envelope = mode == 1 ? t : mode == 2 ? 1f - t : mode == 3 ? 1f - Mathf.Abs(2f * t - 1f) : 1f;
            return t + (wave - t) * envelope;
        }
    }
}
