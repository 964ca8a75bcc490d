// Stand-in for DOTween (outside code): tweens and the runner that moves them. A tween starts on
// the frame after it is made, waits its delay, then each frame sets its target from the start value
// (taken when it starts) toward the end value over its duration, with its ease and loops, and runs
// its callbacks. One hidden runner object (DontDestroyOnLoad) drives every tween from its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Holds only part of DOTween's Ease, which also has eases such as InQuart, InBounce and
    /// InOutBack, so OutElastic, InBack and OutBack sit at other numbers there.
    /// </summary>
    public enum Ease { Unset = 0, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutElastic, InBack, OutBack }

    /// <summary>
    /// DOTween's LoopType also has Incremental, which is missing here.
    /// </summary>
    public enum LoopType { Restart = 0, Yoyo = 1 }

    public class Tween
    {
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool ignoreTimeScale;
        internal bool autoKill = true;
        internal object target;
        internal TweenCallback onComplete;

        private readonly Action _begin;
        private readonly Action<float> _apply;
        private float _delayElapsed;
        private float _elapsed;
        private bool _started;
        private float _createdAt;

        internal bool active = true;
        internal bool playing = true;
        internal bool complete;

        internal Tween(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = Mathf.Max(0f, duration);
            _begin = begin;
            _apply = apply;
            _createdAt = Time.unscaledTime;
            TweenRunner.Add(this);
        }

        private bool TargetGone
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        internal void Tick()
        {
            // A tween made during this frame's update starts with the next frame.
            if (!active || !playing || complete || Time.unscaledTime == _createdAt) return;
            if (TargetGone)
            {
                Kill();
                return;
            }
            // Only Unity's time scale is applied here; DOTween.timeScale and a tween's own
            // timeScale, which DOTween multiplies in, do not exist in this stub.
            float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (_delayElapsed < delay)
            {
                _delayElapsed += dt;
                if (_delayElapsed < delay) return;
                dt = _delayElapsed - delay;
            }
            if (!_started)
            {
                _started = true;
                if (_begin != null) _begin();
            }
            _elapsed += dt;
            Goto(_elapsed);
            if (loops >= 0 && _elapsed >= duration * loops) Finish();
        }

        /// <summary>Sets the target to where the tween stands after the given time (all loops).</summary>
        private void Goto(float position)
        {
            if (duration <= 0f || (loops >= 0 && position >= duration * loops))
            {
                GotoEnd();
                return;
            }
            int loop = Mathf.FloorToInt(position / duration);
            Apply(loop, (position - loop * duration) / duration);
        }

        /// <summary>The end of the last loop (of the first, when the loops never end).</summary>
        private void GotoEnd()
        {
            Apply(loops < 0 ? 0 : loops - 1, 1f);
        }

        private void Apply(int loop, float t)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            if (_apply != null) _apply(Easing.Evaluate(ease, t));
        }

        private void Finish()
        {
            complete = true;
            if (onComplete != null) onComplete();
            if (autoKill) Kill();
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && !this.complete)
            {
                if (!_started)
                {
                    _started = true;
                    if (_begin != null) _begin();
                }
                GotoEnd();
                this.complete = true;
                if (onComplete != null) onComplete();
            }
            active = false;
            playing = false;
        }

        /// <summary>Back to the start values, delay included, and plays again (not after a kill).</summary>
        public void Restart()
        {
            // Takes no arguments and always waits out the delay again, whereas DOTween's Restart
            // can leave out the delay or change it.
            if (!active) return;
            if (_started) Goto(0f);
            _elapsed = 0f;
            _delayElapsed = 0f;
            complete = false;
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        public void Play()
        {
            if (active && !complete) playing = true;
        }

        public bool IsPlaying()
        {
            return active && playing && !complete;
        }
    }

    /// <summary>Chained settings, as DOTween's extension methods.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // Takes no overshoot, amplitude or period, which DOTween's SetEase overloads accept,
            // so the back and elastic eases keep one fixed shape here.
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Mathf.Max(1, loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class DOVirtual
    {
        /// <summary>Runs the callback once the delay has passed (in unscaled time unless told not to).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tween(null, delay, null, null) { ignoreTimeScale = ignoreTimeScale, ease = Ease.Linear };
            return t.OnComplete(callback);
        }
    }

    internal static class Easing
    {
        public static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - t, 3f);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t;
                    return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
                case Ease.InBack: return (c1 + 1f) * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + (c1 + 1f) * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    /// <summary>The hidden object whose Update moves every tween.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _instance;
        private readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (_instance == null)
            {
                var go = new GameObject("[DOTween]");
                // Hidden here, whereas DOTween's own [DOTween] object shows in the hierarchy under
                // DontDestroyOnLoad.
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenRunner>();
            }
            _instance._tweens.Add(tween);
        }

        private void Update()
        {
            foreach (var tween in _tweens.ToArray()) tween.Tick();
            _tweens.RemoveAll(t => !t.active);
        }
    }
}
