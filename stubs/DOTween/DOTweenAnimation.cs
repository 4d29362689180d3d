// Replacement for the DOTween Pro components DOTweenAnimation (one tween set up in the Inspector,
// played or restarted by id) and DOTweenPath (moves its object along waypoints).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only seven animation types exist in this stub, unlike DOTween Pro, which also offers types
    /// such as punch, shake and text.
    /// </summary>
    public enum DOTweenAnimationType { Move, LocalMove, Rotate, LocalRotate, Scale, Fade, Color }

    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public string id = "";
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isRelative;
        public bool isIndependentUpdate;
        public bool autoPlay = true;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Color endValueColor = Color.white;
        // Called each time the animation completes, as the Inspector wires it.
        public UnityEvent onComplete = new UnityEvent();

        Tween tween;

        void Start()
        {
            if (autoPlay && tween == null) CreateTween();
        }

        void CreateTween()
        {
            Tweener t;
            switch (animationType)
            {
                case DOTweenAnimationType.Move: t = transform.DOMove(endValueV3, duration); break;
                case DOTweenAnimationType.LocalMove: t = transform.DOLocalMove(endValueV3, duration); break;
                case DOTweenAnimationType.Rotate: t = transform.DORotate(endValueV3, duration); break;
                case DOTweenAnimationType.LocalRotate: t = transform.DOLocalRotate(endValueV3, duration); break;
                case DOTweenAnimationType.Scale: t = transform.DOScale(endValueV3, duration); break;
                // Fade and Color drive only a SpriteRenderer, or else a Text, unlike DOTween Pro,
                // whose animations can also target components such as Image, CanvasGroup or Light.
                case DOTweenAnimationType.Fade:
                    t = GetComponent<SpriteRenderer>() != null ? GetComponent<SpriteRenderer>().DOFade(endValueFloat, duration) : GetComponent<Text>().DOFade(endValueFloat, duration);
                    break;
                default:
                    t = GetComponent<SpriteRenderer>() != null ? GetComponent<SpriteRenderer>().DOColor(endValueColor, duration) : GetComponent<Text>().DOColor(endValueColor, duration);
                    break;
            }
            tween = t.SetEase(easeType).SetDelay(delay).SetLoops(loops, loopType).SetRelative(isRelative).SetUpdate(isIndependentUpdate).SetAutoKill(false)
                .OnComplete(onComplete.Invoke);
        }

        IEnumerable<DOTweenAnimation> WithId(string requestedId)
        {
            foreach (DOTweenAnimation animation in GetComponents<DOTweenAnimation>())
                if (animation.id == requestedId) yield return animation;
        }

        // The animations of this object with that id play on from where they are.
        public void DOPlayById(string requestedId)
        {
            foreach (DOTweenAnimation animation in WithId(requestedId))
            {
                if (animation.tween == null) animation.CreateTween();
                else animation.tween.playing = true;
            }
        }

        // The animations of this object with that id play again from their start.
        public void DORestartById(string requestedId)
        {
            foreach (DOTweenAnimation animation in WithId(requestedId)) animation.DORestart();
        }

        public void DORestart()
        {
            if (tween == null) CreateTween();
            else tween.Restart(true);
        }

        public void DOPause()
        {
            if (tween != null) tween.playing = false;
        }
    }

    public class DOTweenPath : MonoBehaviour
    {
        public float duration = 1f;
        public Ease easeType = Ease.Linear;
        public int loops = 1;
        public LoopType loopType;
        public bool isLocal;
        public bool autoPlay = true;
        public List<Vector3> wps = new List<Vector3>();

        Tween tween;
        Vector3 origin;

        void Start()
        {
            if (autoPlay && tween == null) DORestart(false);
        }

        // Along the waypoints at an even speed, from where the object is; with fromHere the
        // waypoints are offsets from that position.
        public void DORestart(bool fromHere = false)
        {
            // The path runs in straight segments between waypoints, unlike DOTween Pro's
            // DOTweenPath, which can also follow curved path types.
            tween.Kill();
            origin = isLocal ? transform.localPosition : transform.position;
            Vector3 offset = fromHere ? origin : Vector3.zero;
            List<Vector3> points = new List<Vector3> { origin };
            foreach (Vector3 p in wps) points.Add(p + offset);
            float length = 0f;
            for (int i = 1; i < points.Count; i++) length += Vector3.Distance(points[i - 1], points[i]);
            tween = DOTween.Float(() => 0f, distance => Place(points, distance * length), 1f, duration, this)
                .SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(false);
        }

        void Place(List<Vector3> points, float distance)
        {
            Vector3 p = points[points.Count - 1];
            for (int i = 1; i < points.Count; i++)
            {
                float segment = Vector3.Distance(points[i - 1], points[i]);
                if (distance <= segment && segment > 0f) { p = Vector3.LerpUnclamped(points[i - 1], points[i], distance / segment); break; }
                distance -= segment;
            }
            if (isLocal) transform.localPosition = p;
            else transform.position = p;
        }

        public void DOPause()
        {
            if (tween != null) tween.playing = false;
        }
    }
}
