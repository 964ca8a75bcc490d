/*
 * Builds a customization option from JSON. The confirm text is resolved lazily, through a
 * localized text source fetched at the moment the text is asked for. Each entry of
 * "assetInputValues" becomes an asset id and asset property id pair that is handed to the option.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.Options;

namespace ZALVITIX.GraphicNovel.IO
{
    public class CustomizationOptionJsonDeserializer : BaseOptionJsonDeserializer
    {
        /// <summary>
        /// Called every time the confirm text is needed, so the text source current at that moment
        /// is used, not the one present at construction.
        /// </summary>
        private readonly Func<ILocalizedTextSource> _getLocalizedTextSource;

        public CustomizationOptionJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            Func<string, PremiumTier> getPremiumTier,
            Func<ILocalizedTextSource> getLocalizedTextSource)
                : base(triggerDeserializer, getPremiumTier)
        {
            _getLocalizedTextSource = getLocalizedTextSource;
        }

        protected override IOption CreateOption(string id, ITrigger trigger, JToken json, Func<PremiumTier> getPremiumTier = null)
        {
            var confirmTextContentID = json.Value<string>("titleContentId");
            // Only the content id is captured. If the source getter returns null, the confirm text
            // comes out null instead of throwing.
            Func<string> getConfirmText = () =>
            {
                var localizedTextSource = _getLocalizedTextSource.Invoke();
                return localizedTextSource?.GetLocalizedText(confirmTextContentID);
            };

            var inputValueTokens = json.Value<JArray>("assetInputValues");
            // The "assetInputValues" array must be present, because its Count sizes the list. The
            // list keeps the JSON order.
            var values = new List<CustomizationOption.AssetInputValue>(inputValueTokens.Count);
            foreach (var inputValueToken in inputValueTokens)
            {
                values.Add(new CustomizationOption.AssetInputValue
                {
                    AssetID = inputValueToken.Value<string>("assetId"),
                    AssetPropertyID = inputValueToken.Value<string>("assetPropertyId")
                });
            }

            return new CustomizationOption(id, trigger, values, getConfirmText, getPremiumTier);
        }
    }
}
