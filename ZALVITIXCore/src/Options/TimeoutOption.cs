using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.Options
{
    /// <summary>
    /// Option that can expire. Time is pushed in through Update in milliseconds rather than read
    /// from a clock. The timer measures from the last time Update saw before StartTimer.
    /// </summary>
    public class TimeoutOption : TextOption, IUpdateable, IResettable
    {
        public enum TimeoutType
        {
            //TimeoutOption will have the same effect as a user choosing the option
            Select,
            //TimeoutOption will disable itself and do nothing else
            Disable
        }

        /// <summary>
        /// Gets the timeout duration
        /// </summary>
        public float Duration { get; private set; }

        /// <summary>
        /// Gets the timeout type
        /// </summary>
        public TimeoutType Type { get; private set; }

        /// <summary>
        /// Event fired when the timer runs out
        /// </summary>
        public event Action Timeout;

        /// <summary>
        /// Event fired during the timeout update
        /// </summary>
        public event Action<float> TimerUpdated;

        /// <summary>
        /// Gets whether the timer is running
        /// </summary>
        public bool IsTimerRunning { get { return _isTimerRunning; } }

        private int _timerStartTimeMs;
        private int _currentTimeMs;
        private bool _isTimerRunning;

        /// <summary>
        /// Params are identical to TextOption, with additional timer params
        /// </summary>
        /// <param name="duration"></param>
        public TimeoutOption(string id, ITrigger trigger, Func<string> getLocalizedOptionText, Func<string> getLocalizedFollowUpText, float duration, TimeoutType type) : base(id, trigger, getLocalizedOptionText, getLocalizedFollowUpText)
        {
            this.Duration = duration;
            this.Type = type;
        }

        /// <summary>
        /// Updates the timer based on the current time
        /// </summary>
        /// <param name="timeMs"></param>
        public void Update(int timeMs)
        {
            _currentTimeMs = timeMs;
            if (_isTimerRunning)
            {
                int timeElapsedMs = timeMs - _timerStartTimeMs;

                //Fire off an update event if it exists
                if (TimerUpdated != null)
                {
                    // Progress fraction of the duration: Duration 2.5 with 1250 ms elapsed gives
                    // 0.5. It can exceed 1 on the final tick. A Duration of zero makes it infinite
                    // or NaN.
                    float normalizedTimer = timeElapsedMs / (Duration * 1000f);
                    TimerUpdated(normalizedTimer);
                }

                //Time exceeds timeout threshold
                if (timeElapsedMs >= Duration * 1000f)
                {
                    // Cleared before Timeout fires, so Timeout fires once per StartTimer and a
                    // handler that calls StartTimer again is not undone afterwards.
                    _isTimerRunning = false;

                    //Fire off a Timeout event if it exists
                    if (Timeout != null)
                        Timeout();
                }
            }
        }

        /// <summary>
        /// Starts the timeout timer
        /// </summary>
        public void StartTimer()
        {
            _isTimerRunning = true;
            // The start is the last time passed to Update, so after Reset or before any Update the
            // timer counts from 0.
            _timerStartTimeMs = _currentTimeMs;
        }

        /// <summary>
        /// Clears timing only; Timeout and TimerUpdated subscribers stay attached.
        /// </summary>
        public void Reset()
        {
            _isTimerRunning = false;
            _timerStartTimeMs = 0;
            _currentTimeMs = 0;
        }
    }
}
