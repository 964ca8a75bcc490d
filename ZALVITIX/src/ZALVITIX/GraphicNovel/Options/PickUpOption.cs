/*
 * Represents a pick-up choice with the same rules as HangUpOption: the trigger decides
 * availability, and an optional tier callback decides premium status.
 */
using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;

namespace ZALVITIX.GraphicNovel.Options
{
    public class PickUpOption : IOption
    {
        public PickUpOption(string id,
                            ITrigger trigger,
                            Func<PremiumTier> getPremiumTier = null)
        {
            ID = id;
            Trigger = trigger;
            _getPremiumTier = getPremiumTier;
        }

        public string ID { get; private set; }

        public ITrigger Trigger { get; private set; }

        public bool IsAvailable
        {
            get { return Trigger.IsAvailable; }
        }

        public bool IsPremium
        {
            get { return PremiumTier != null; }
        }

        public PremiumTier PremiumTier
        {
            // A null callback means not premium. Otherwise the callback is called on every read of
            // IsPremium or PremiumTier and its result is not cached.
            get { return _getPremiumTier == null ? null : _getPremiumTier(); }
        }

        private readonly Func<PremiumTier> _getPremiumTier;
    }
}
