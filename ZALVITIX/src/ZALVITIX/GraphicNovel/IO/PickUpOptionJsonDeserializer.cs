/*
 * Creates a pick-up option from only the id, trigger and premium tier getter it is handed. The
 * JSON token is not read.
 */
using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.Options;

namespace ZALVITIX.GraphicNovel.IO
{
    public class PickUpOptionJsonDeserializer : BaseOptionJsonDeserializer
    {
        public PickUpOptionJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, Func<string, PremiumTier> getPremiumTier)
            : base(triggerDeserializer, getPremiumTier)
        {
        }

        protected override ZALVITIX.Core.Options.IOption CreateOption(string id, ITrigger trigger, JToken json, Func<PremiumTier> getPremiumTier = null)
        {
            // getPremiumTier defaults to null and is passed through unchanged.
            return new PickUpOption(id, trigger, getPremiumTier);
        }
    }
}
