// Stand-in for DOTween (DG.Tweening): tweens that run frame by frame on scaled time, the ids that
// DOTween.Restart and PlayBackwards act on, and DOTweenAnimation (a tween set up on an object).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only two eases exist here, where DOTween offers many more.
    /// </summary>
    public enum Ease { OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal object target, id;
        internal float duration, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal Action<float> apply;
        internal Action onRewind;
        internal bool backwards, playing = true, autoKill = true;

        public bool IsPlaying() => playing;

        internal void Restart() { elapsed = 0; loopsDone = 0; backwards = false; playing = true; }

        internal void Step(float dt)
        {
            elapsed += backwards ? -dt : dt;
            if (backwards && elapsed <= 0)
            {
                elapsed = 0;
                playing = false;
                Apply();
                onRewind?.Invoke();
                return;
            }
            if (!backwards && elapsed >= duration)
            {
                if (loops < 0 || ++loopsDone < loops)
                {
                    elapsed -= duration;
                    if (loopType == LoopType.Yoyo) { var a = apply; apply = t => a?.Invoke(1 - t); }
                }
                else
                {
                    elapsed = duration;
                    playing = false;
                    if (autoKill) DOTween.tweens.Remove(this);
                }
            }
            Apply();
        }

        void Apply()
        {
            float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
            t = ease == Ease.OutQuad ? 1 - (1 - t) * (1 - t) : t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            apply?.Invoke(t);
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (t.target is UnityEngine.Object o && !o) { tweens.Remove(t); continue; }
                if (t.playing) t.Step(dt);
            }
        }

        internal static Tweener To(object target, float duration, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(t);
            return t;
        }

        /// <summary>Restarts the tweens with this id; a null id touches none.</summary>
        public static void Restart(object id)
        {
            foreach (var t in tweens.Where(t => id != null && Equals(t.id, id))) t.Restart();
        }

        /// <summary>Plays the tweens with this id back to their start; a null id touches none.</summary>
        public static void PlayBackwards(object id)
        {
            foreach (var t in tweens.Where(t => id != null && Equals(t.id, id))) { t.backwards = true; t.playing = true; }
        }
    }

    public static class TweenExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localScale;
            return DOTween.To(target, duration, t => target.localScale = Vector3.LerpUnclamped(from, endValue, t));
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            var from = target.color;
            return DOTween.To(target, duration, t => target.color = Color.Lerp(from, endValue, t));
        }

        /// <summary>Kills the tweens on this target, where they stand.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.tweens.RemoveAll(t => t.target == (object)target);
    }

    /// <summary>A tween set up on an object (its id, duration and rewind event), played on enable.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public float duration = 1;
        public bool hasOnRewind;
        public UnityEvent onRewind = new UnityEvent();
        public Tween tween { get; private set; }

        void Awake()
        {
            // With no apply action, this tween changes nothing on the object; it only keeps time,
            // id, playing state and rewind event. DOTween's DOTweenAnimation tweens a chosen
            // property.
            tween = DOTween.To(this, duration, null);
            tween.id = id;
            tween.autoKill = false;
            tween.onRewind = () => { if (hasOnRewind) onRewind.Invoke(); };
        }

        /// <summary>
        /// fromHere is ignored: the tween always restarts from elapsed 0, where DOTween with
        /// fromHere true takes the current values as the new start.
        /// </summary>
        public void DORestart(bool fromHere = false) => tween.Restart();
    }
}
