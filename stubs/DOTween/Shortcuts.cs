// Replacement for DOTween's shortcut extensions on engine components (DG.Tweening
// ShortcutExtensions): each makes a tween of one property, with the component as its target.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored in this stub, whereas in DOTween true rounds every
        /// tweened value to a whole number.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Vector(() => target.position, x => target.position = x, endValue, duration, target);
        }

        /// <summary>
        /// The snapping argument is ignored here, whereas DOTween rounds the value to whole numbers
        /// when it is true.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(() => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, target);
        }

        /// <summary>
        /// The snapping argument is ignored here, whereas DOTween rounds the value to whole numbers
        /// when it is true.
        /// </summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, target);
        }

        /// <summary>
        /// The snapping argument is ignored here, whereas DOTween rounds the value to whole numbers
        /// when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Vector(() => target.localPosition, x => target.localPosition = x, endValue, duration, target);
        }

        /// <summary>
        /// The snapping argument is ignored here, whereas DOTween rounds the value to whole numbers
        /// when it is true.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(() => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, target);
        }

        /// <summary>
        /// The snapping argument is ignored here, whereas DOTween rounds the value to whole numbers
        /// when it is true.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, mode);
        }

        // Euler angles: Fast takes the shorter way round each axis, FastBeyond360 goes the whole
        // numeric way, the AxisAdd modes add the value to the start.
        static Tweener Rotation(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            TweenerCore<Vector3> tween = DOTween.Vector(getter, setter, endValue, duration, target);
            if (mode == RotateMode.Fast)
                tween.onStartValue = (start, end) => new Vector3(start.x + Mathf.DeltaAngle(start.x, end.x), start.y + Mathf.DeltaAngle(start.y, end.y), start.z + Mathf.DeltaAngle(start.z, end.z));
            else if (mode != RotateMode.FastBeyond360)
                tween.SetRelative();
            return tween;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vector(() => target.localScale, x => target.localScale = x, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.Float(() => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration, target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Float(() => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration, target);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.Float(() => target.volume, x => target.volume = x, Mathf.Clamp01(endValue), duration, target);
        }

        public static Tweener DOPitch(this AudioSource target, float endValue, float duration)
        {
            return DOTween.Float(() => target.pitch, x => target.pitch = x, endValue, duration, target);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.Color(() => target.color, x => target.color = x, endValue, duration, target);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.Float(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, target);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return DOTween.Color(() => target.color, x => target.color = x, endValue, duration, target);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return DOTween.Float(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, target);
        }

        // Writes the end text in from the left over the duration; with a scramble mode, the
        // part not yet written shows random characters (from scrambleChars for Custom).
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // This stub never reads richTextEnabled, so rich-text tags are written in character by
            // character, whereas DOTween skips over them. ScrambleMode.All falls through to
            // uppercase letters only, whereas DOTween mixes upper case, lower case and numerals.
            string chars = scrambleMode == ScrambleMode.Custom && !string.IsNullOrEmpty(scrambleChars) ? scrambleChars
                : scrambleMode == ScrambleMode.Numerals ? "0123456789"
                : scrambleMode == ScrambleMode.Lowercase ? "abcdefghijklmnopqrstuvwxyz"
                : "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            System.Random random = new System.Random(0);
            return DOTween.Add(new TweenerCore<string>(() => target.text, x => target.text = x, endValue, duration, (start, end, t) =>
            {
                if (t >= 1f) return end;
                int shown = (int)(end.Length * t);
                StringBuilder text = new StringBuilder(end.Substring(0, shown));
                if (scrambleMode == ScrambleMode.None) text.Append(start.Length > shown ? start.Substring(shown) : "");
                else for (int i = shown; i < end.Length; i++) text.Append(chars[random.Next(chars.Length)]);
                return text.ToString();
            }, null, null), target);
        }

        // Pauses the playing tweens whose target is this component and plays the paused ones.
        public static int DOTogglePause(this Component target)
        {
            int count = 0;
            foreach (Tween t in new List<Tween>(DOTween.tweens))
                if (ReferenceEquals(t.target, target) && !t.killed) { t.TogglePause(); count++; }
            return count;
        }
    }
}
