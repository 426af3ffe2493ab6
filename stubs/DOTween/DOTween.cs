// Stand-in for DOTween (DG.Tweening): the tweens, settings and callbacks that the project's
// scripts use, advanced each frame on the engine stand-in's clock by a hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear, InCubic, OutCubic }
    public enum RotateMode { Fast, FastBeyond360 }
    public delegate void TweenCallback();

    /// <summary>Also the yield instruction of WaitForCompletion: it waits while the tween runs.</summary>
    public class Tween : CustomYieldInstruction
    {
        internal object target;
        internal bool active = true;
        readonly float duration;
        readonly Func<Action<float>> begin;
        Action<float> apply;
        float delay, elapsed;
        int loops = 1, loopsDone;
        Ease ease = Ease.OutQuad;
        TweenCallback onComplete;

        internal Tween(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween SetLoops(int loops) { this.loops = loops; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        public CustomYieldInstruction WaitForCompletion() => this;
        public override bool keepWaiting => active;

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return;
            // The start value is read when the tween starts, after its delay.
            apply = apply ?? begin();
            float t = duration <= 0 ? 1 : Math.Min(1f, (elapsed - delay) / duration);
            apply(Eased(t));
            if (t < 1) return;
            if (loops == -1 || ++loopsDone < loops) { elapsed = delay; return; }
            DOTween.Remove(this);
            onComplete?.Invoke();
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                default: return t * (2 - t);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        class Runner : MonoBehaviour
        {
            void Update() { foreach (var t in tweens.ToList()) if (t.active) t.Advance(Time.deltaTime); }
        }

        internal static Tween Add(Tween t)
        {
            if (runner == null)
            {
                // A new runner means a new engine run: tweens of the last one are dropped.
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { t.active = false; tweens.Remove(t); }

        internal static int Kill(object target)
        {
            var killed = tweens.Where(t => t.target == target).ToList();
            killed.ForEach(Remove);
            return killed.Count;
        }
    }

    public static class ShortcutExtensions
    {
        // Ends exactly on the end value.
        static float L(float from, float to, float e) => e >= 1 ? to : from + (to - from) * e;
        static Vector3 L(Vector3 from, Vector3 to, float e) => new Vector3(L(from.x, to.x, e), L(from.y, to.y, e), L(from.z, to.z, e));

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Add(new Tween(target, duration, () => { float a = target.alpha; return e => target.alpha = L(a, endValue, e); }));

        public static Tween DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.Add(new Tween(target, duration, () => { float a = target.color.a; return e => target.color.a = L(a, endValue, e); }));

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            DOTween.Add(new Tween(target, duration, () => { float x = target.anchoredPosition.x; return e => target.anchoredPosition.x = L(x, endValue, e); }));

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.Add(new Tween(target, duration, () => { float y = target.anchoredPosition.y; return e => target.anchoredPosition.y = L(y, endValue, e); }));

        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            DOTween.Add(new Tween(target, duration, () => { var s = target.localScale; return e => target.localScale = L(s, new Vector3(endValue, endValue, endValue), e); }));

        /// <summary>Turns by the whole difference of the angles, as FastBeyond360 does.</summary>
        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Add(new Tween(target, duration, () => { var r = target.localEulerAngles; return e => target.localEulerAngles = L(r, endValue, e); }));

        /// <summary>
        /// complete is ignored here, so killed tweens stop where they are and OnComplete never
        /// runs. DOTween, with complete true, first completes them.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }
}
