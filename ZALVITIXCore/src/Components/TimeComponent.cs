/*
 * Game-time clock for a module component. While playing, it advances an integer millisecond
 * counter from Unity's frame delta and reports each new value through OnUpdate. When the counter
 * reaches EndTime, it invokes its trigger and pauses itself. Play and Pause subscribe and
 * unsubscribe the per-frame Update from UnityRuntime.OnUpdate, guarded by IsPlaying so the handler
 * is never attached twice.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Components
{
    public class TimeComponent : ITimeComponent
    {
        readonly List<ITrigger> _triggers;

        ITrigger _trigger;

        public string ID { get; private set; }
        /// <summary>
        /// IsFinished always reports false, even after EndTime has been reached.
        /// </summary>
        public bool IsFinished { get { return false; } }
        public bool IsPlaying { get; private set; }
        public event Action<int> OnUpdate;
        public int Time { get; private set; }
        public int StartTime { get; private set; }
        public int EndTime { get; private set; }

        public IEnumerable<ITrigger> Triggers {
            get {
                return _triggers;
            }
        }

        public TimeComponent(string id, int startTime, int endTime, ITrigger trigger)
        {
            ID = id;
            Time = startTime;
            StartTime = startTime;
            EndTime = endTime;
            _trigger = trigger;
            _triggers = new List<ITrigger>();
            if (trigger != null) {
                _triggers.Add(trigger);
            }
        }

        public static ITimeComponent CreateNeverEnding(string id)
        {
            // With an end time of Int32.MaxValue milliseconds, the clock would need about 24.8
            // days of play to reach its end.
            return new TimeComponent(id, 0, Int32.MaxValue, null);
        }

        public void Pause()
        {
            if (IsPlaying) {
                UnityRuntime.OnUpdate -= Update;
            }
            IsPlaying = false;
        }

        public void Play()
        {
            if (!IsPlaying) {
                UnityRuntime.OnUpdate += Update;
            }
            IsPlaying = true;
        }

        public void Reset()
        {
            if (IsPlaying) {
                UnityRuntime.OnUpdate -= Update;
            }
            IsPlaying = false;
            Time = 0;
        }

        private static int CalculateGameTime(float time)
        {
            // Converts seconds to whole milliseconds; for example, a 0.0167 s frame adds 17.
            return Mathf.RoundToInt(time * 1000);
        }

        private void FireOnUpdate(int timeMs)
        {
            if (OnUpdate != null) {
                OnUpdate(timeMs);
            }
        }

        private void Update()
        {
            if (IsPlaying) {
                Time += CalculateGameTime(UnityEngine.Time.deltaTime);
                FireOnUpdate(Time);
                // The trigger fires on the first frame at or past EndTime, then Pause detaches
                // Update, so it fires once until Play is called again.
                if (Time >= EndTime) {
                    _trigger.Invoke();
                    Pause();
                }
            }
        }
    }
}
