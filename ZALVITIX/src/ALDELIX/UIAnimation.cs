using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace ALDELIX
{
    /// <summary>
    /// One open or close effect of a page, window or popup: a value moved from a start to an end
    /// over a duration, in game time.
    /// </summary>
    public abstract class UIAnimation
    {
        private readonly float duration;

        protected UIAnimation(float duration)
        {
            this.duration = duration;
        }

        /// <summary>
        /// Sets the animated value at progress t, from 0 (start) to 1 (end).
        /// </summary>
        protected abstract void Apply(float t);

        /// <summary>
        /// Plays every animation of the list at once and ends when the longest one has ended.
        /// </summary>
        public static IEnumerator PlayAll(List<UIAnimation> animations)
        {
            float longest = 0;
            foreach (UIAnimation animation in animations)
            {
                animation.Apply(0);
                longest = Mathf.Max(longest, animation.duration);
            }
            float elapsed = 0;
            while (elapsed < longest)
            {
                yield return null;
                elapsed += Time.deltaTime;
                foreach (UIAnimation animation in animations)
                {
                    animation.Apply(animation.duration > 0 ? Mathf.Clamp01(elapsed / animation.duration) : 1);
                }
            }
            foreach (UIAnimation animation in animations)
            {
                animation.Apply(1);
            }
        }
    }

    /// <summary>
    /// Fades a CanvasGroup's alpha from one value to another.
    /// </summary>
    public class FadeInOutAnimation : UIAnimation
    {
        private readonly CanvasGroup group;
        private readonly float from;
        private readonly float to;

        public FadeInOutAnimation(CanvasGroup group, float from, float to, float duration)
            : base(duration)
        {
            this.group = group;
            this.from = from;
            this.to = to;
        }

        protected override void Apply(float t)
        {
            if (group != null)
            {
                group.alpha = Mathf.Lerp(from, to, t);
            }
        }
    }

    /// <summary>
    /// Scales a RectTransform evenly from one size to another along an ease curve.
    /// </summary>
    public class ScaleInOutAnimation : UIAnimation
    {
        private readonly RectTransform rect;
        private readonly float from;
        private readonly float to;
        private readonly Ease ease;

        public ScaleInOutAnimation(RectTransform rect, float from, float to, Ease ease, float duration)
            : base(duration)
        {
            this.rect = rect;
            this.from = from;
            this.to = to;
            this.ease = ease;
        }

        protected override void Apply(float t)
        {
            if (rect != null)
            {
                rect.localScale = Vector3.one * Mathf.LerpUnclamped(from, to, Evaluate(t));
            }
        }

        /// <summary>
        /// OutCubic slows down towards the end; OutElastic overshoots and settles; any other ease
        /// is linear.
        /// </summary>
        private float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.OutCubic:
                    return 1 - Mathf.Pow(1 - t, 3);
                case Ease.OutElastic:
                    if (t <= 0 || t >= 1)
                    {
                        return t <= 0 ? 0 : 1;
                    }
                    return Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
                default:
                    return t;
            }
        }
    }
}
