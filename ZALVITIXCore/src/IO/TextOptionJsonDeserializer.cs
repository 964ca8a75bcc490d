using System;

using ZALVITIX.Core.Components;

using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.Localization;

using ZALVITIX.Core.Options;

using ZALVITIX.Core.Utils;

using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.IO
{
	/// <summary>
	/// A TextOptionJsonDeserializer instance can deserialize a legacy JSON 
	/// representation of a TextOption into a TextOption instance.
	/// </summary>
	public class TextOptionJsonDeserializer : BaseOptionJsonDeserializer
	{
		/// <summary>
		/// Constructs a TextOptionJsonDeserializer instance
		/// </summary>
		/// <param name="triggerDeserializer">The JSON deserializer for triggers</param>
		/// <param name="getPremiumTier">A closure which takes a premium tier ID and 
		/// returns the corresponding premium tier instance</param>
		/// <param name="getLocalizedTextSource">A closure that returns the current localized
		/// text source</param>
		public TextOptionJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, Func<string, PremiumTier> getPremiumTier, Func<ILocalizedTextSource> getLocalizedTextSource) : base(triggerDeserializer, getPremiumTier)
		{
			_getLocalizedTextSource = getLocalizedTextSource;
		}

		protected override IOption CreateOption(string id, ITrigger trigger, JToken json, Func<PremiumTier> getPremiumTier = null)
		{
			// "textContentId" takes priority, and "titleContentId" is used only when the first key
			// is absent or null.
			var optionTextContentID = json.Value<string>("textContentId");

			if (optionTextContentID == null)
			{
				optionTextContentID = json.Value<string>("titleContentId");
			}

			var followUpTextContentID = json.Value<string>("followUpTextContentId");

			// Text is looked up and style-converted on each call, so the current localized text
			// source is always used; a missing source gives null text before the conversion.
			Func<string> getOptionText = () =>
			{
				var text = _getLocalizedTextSource()?.GetLocalizedText(optionTextContentID);
				return TextUtils.ConvertGamebookTextStyles(text);
			};

			Func<string> getFollowUpText = () =>
			{
				var text = _getLocalizedTextSource()?.GetLocalizedText(followUpTextContentID);
				return TextUtils.ConvertGamebookTextStyles(text);
			};

			return new TextOption(id, trigger, getOptionText, getFollowUpText, getPremiumTier);
		}

		private readonly Func<ILocalizedTextSource> _getLocalizedTextSource;
	}
}
