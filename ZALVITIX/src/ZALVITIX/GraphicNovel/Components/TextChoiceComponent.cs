using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;

namespace ZALVITIX.GraphicNovel.Components
{
    /// <summary>
    /// A component to allow the player to make a choice by text.
    /// </summary>
    public class TextChoiceComponent : BaseChoiceComponent
    {
        /// <summary>
        /// Adds nothing to BaseChoiceComponent. The separate type lets handlers tell a text choice
        /// apart from other choices.
        /// </summary>
        public TextChoiceComponent(string id, IEnumerable<IOption> options, IPremiumOptionChecker premiumOptionChecker = null) : base(id, options, premiumOptionChecker) { }
    }
}
