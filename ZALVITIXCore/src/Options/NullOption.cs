using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.Options
{
    /// <summary>
    /// Used for when a module has no options to play back.
    /// A NullOption can be considered a default case option that will
    /// not throw null reference errors.
    /// </summary>
    public class NullOption : IOption
    {
        /// <summary>
        /// ID is the only stored value. Every other member returns a fixed value, so callers can
        /// query this option without null checks.
        /// </summary>
        public string ID { get; private set; }
        public bool IsAvailable { get => false; }
        public bool IsPremium { get => false; }
        public ITrigger Trigger { get => null; }
        public PremiumTier PremiumTier { get => null; }

        public NullOption(string id)
        {
            this.ID = id;
        }

        /// <summary>
        /// Leaves ID null.
        /// </summary>
        public NullOption() : this(null)
        {

        }
    }
}
