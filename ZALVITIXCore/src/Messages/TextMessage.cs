/*
 * Base for messages driven by localized text. Text and Duration are recomputed from delegates on
 * each read, and marker values are injected into the text. Text messages block by default.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Messages
{
    public abstract class TextMessage : BaseMessage
    {
        private readonly Func<string> _getLocalizedText;
        private readonly Func<float> _getReadingSpeed;
        private readonly Func<string, IMarker> _getMarker;

        public override float Duration
        {
            get { return CalculateDurationForText(Text); }
        }
        public string Text => TextUtils.InjectMarkerInputValues(_getLocalizedText(), _getMarker);
        public override bool IsBlockingMessage => true;

        public TextMessage(string id, Func<string> getLocalizedText, Func<float> getReadingSpeed, Func<string, IMarker> getMarker, ITrigger trigger = null) : base(id, trigger)
        {
            _getLocalizedText = getLocalizedText;
            _getReadingSpeed = getReadingSpeed;
            _getMarker = getMarker;
        }

        protected float CalculateDurationForText(string text)
        {
            // A missing or non-positive reading speed gives a duration of zero.
            if (_getReadingSpeed == null || _getReadingSpeed() <= 0.0f)
                return 0.0f;

            // Dividing by 60 turns a per-minute speed into words per second; for example, speed
            // 120 and the text "Hello brave new world" give 4 / 2 = 2.
            float readingSpeedPerSecond = _getReadingSpeed() / 60.0f;
            // Splits on single spaces, so an empty string counts as one word and double spaces add
            // empty pieces to the count.
            int wordCount = text.Split(' ').Length;
            float duration = wordCount / readingSpeedPerSecond;

            return duration;
        }
    }
}
