// Stand-in for the Unity engine (outside code): coroutine yield instructions, AsyncOperation and Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            if (routine != null) stack.Push(routine);
            else done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _end;

        public WaitForSecondsRealtime(float time)
        {
            _end = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _end; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> _isDone;
        internal Func<float> _progress;
        private bool _completedRaised;
        private Action<AsyncOperation> _completed;

        public bool isDone
        {
            get
            {
                bool done = _isDone == null || _isDone();
                // completed is raised only when isDone is read, here or by a coroutine waiting on
                // the operation; in Unity it is raised as the operation finishes, whether or not
                // anything polls it.
                if (done && !_completedRaised)
                {
                    _completedRaised = true;
                    _completed?.Invoke(this);
                }
                return done;
            }
        }

        public float progress
        {
            get { return _progress != null ? _progress() : (isDone ? 1f : 0f); }
        }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                _completed += value;
                if (_completedRaised) value(this);
            }
            remove { _completed -= value; }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Grows only with the frame times the loop is given, not with wall-clock time as in Unity,
        /// so WaitForSecondsRealtime also waits on frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void EndFrame()
        {
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
