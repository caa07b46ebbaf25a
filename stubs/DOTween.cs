// Stand-in for DOTween (DG.Tweening), not the library itself: only the members this project calls.
// Tweens move their value from its value at their start to their end value as Engine.Step's frames pass.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, OutQuint }

    public class Tween
    {
        internal readonly object target;
        private readonly float duration;
        private readonly Func<Action<float>> startup;
        private Action<float> apply;
        private float elapsed;
        private Ease ease = Ease.OutQuad;
        private TweenCallback onComplete;

        internal Tween(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            DOTween.active.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // Moves the tween on by deltaTime; true once it has ended.
        internal virtual bool Advance(float deltaTime)
        {
            apply ??= startup?.Invoke();
            elapsed += deltaTime;
            var progress = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
            apply?.Invoke((float)(1 - Math.Pow(1 - progress, ease switch { Ease.Linear => 1, Ease.OutQuint => 5, _ => 2 })));
            if (progress < 1f)
            {
                return false;
            }
            onComplete?.Invoke();
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly Queue<Tween> parts = new();

        internal Sequence() : base(null, 0f, null) { }

        public Sequence Append(Tween tween)
        {
            DOTween.active.Remove(tween);
            parts.Enqueue(tween);
            return this;
        }

        public Sequence AppendInterval(float interval) => Append(new Tween(null, interval, null));

        internal override bool Advance(float deltaTime)
        {
            // Each frame's time goes only to the front part, and any time left over when it ends
            // is dropped, so parts start a frame apart; DOTween carries the rest into the next
            // part.
            if (parts.Count > 0 && parts.Peek().Advance(deltaTime))
            {
                parts.Dequeue();
            }
            return parts.Count == 0 && base.Advance(deltaTime);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new();

        public static Sequence Sequence() => new();

        public static int TotalPlayingTweens() => active.Count;

        // A tween whose target was destroyed is dropped, as DOTween's safe mode does.
        internal static void Step(float deltaTime)
        {
            foreach (var tween in active.ToArray())
            {
                if (active.Contains(tween) && (tween.target is UnityEngine.Object obj && !obj || tween.Advance(deltaTime)))
                {
                    active.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static void DOKill(this Component target) => DOTween.active.RemoveAll(tween => ReferenceEquals(tween.target, target));

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            new(target, duration, () => { var start = target.alpha; return k => target.alpha = start + (endValue - start) * k; });

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            new(target, duration, () => { var start = target.position; return k => target.position = Vector3.LerpUnclamped(start, endValue, k); });

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new(target, duration, () => { var start = target.localPosition; return k => target.localPosition = Vector3.LerpUnclamped(start, endValue, k); });

        /// <summary>
        /// Lerps each Euler angle straight to its target, so turning from 350 to 10 degrees goes
        /// 340 degrees the long way, where DOTween's default mode takes the 20-degree short way.
        /// </summary>
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration) =>
            new(target, duration, () => { var start = target.rotation.eulerAngles; return k => target.rotation = Quaternion.Euler(Vector3.LerpUnclamped(start, endValue, k)); });

        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            new(target, duration, () => { var start = target.localScale; return k => target.localScale = Vector3.LerpUnclamped(start, new Vector3(endValue, endValue, endValue), k); });

        // The image shows the new sprite once the crossfade has ended.
        public static Tween DOCrossfadeImage(this Image target, Sprite endValue, float duration) =>
            new(target, duration, () => k => { if (k >= 1f) target.sprite = endValue; });
    }
}
