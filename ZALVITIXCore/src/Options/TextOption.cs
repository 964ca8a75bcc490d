using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.Options
{
    /// <summary>
    /// Text, follow-up text and premium tier are read through delegates on every access, so a
    /// change behind a delegate shows on the next read. Nothing is cached at construction.
    /// </summary>
    public class TextOption : ITextOption
    {
        /// <summary>
        /// Gets the option text
        /// </summary>
        public string Text { get { return _getLocalizedOptionText != null ? _getLocalizedOptionText() : string.Empty; } }

        /// <summary>
        /// Gets the follow-up text that is played after the user has selected this option
        /// </summary>
        public string FollowUpText { get { return _getLocalizedFollowUpText != null ? _getLocalizedFollowUpText() : string.Empty; } }

        /// <summary>
        /// Gets the trigger that can be turned on once the option is selected and ready for transition
        /// </summary>
        public ITrigger Trigger { get; private set; }

        /// <summary>
        /// Unique ID of this option; used for getting the option from a module's options dictionary
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// Gets whether this option is available, based on whether the option's trigger is available
        /// </summary>
        public bool IsAvailable { get { return Trigger.IsAvailable; } }

        /// <summary>
        /// Returns true if this option has a premium tier
        /// </summary>
        public bool IsPremium { get { return PremiumTier != null; } }

        /// <summary>
        /// Gets the premium tier required to access this option
        /// </summary>
        public PremiumTier PremiumTier { get { return _getPremiumTier != null ? _getPremiumTier() : null; } }

        private readonly Func<string> _getLocalizedOptionText;
        private readonly Func<string> _getLocalizedFollowUpText;
        private readonly Func<PremiumTier> _getPremiumTier;

        public TextOption(string id, ITrigger trigger, Func<string> getLocalizedOptionText, Func<string> getLocalizedFollowUpText, Func<PremiumTier> getPremiumTier = null)
        {
            this.ID = id;

            // Trigger is required because IsAvailable reads it with no null check. A missing text
            // or tier delegate is allowed and yields an empty string or a null tier instead.
            if (trigger == null)
                throw new ArgumentNullException("trigger");

            this.Trigger = trigger;
            _getLocalizedOptionText = getLocalizedOptionText;
            _getLocalizedFollowUpText = getLocalizedFollowUpText;
            _getPremiumTier = getPremiumTier;
        }
    }
}
