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
	/// A TimeoutOptionJsonDeserializer instance can deserialize a legacy JSON 
	/// representation of a TimeoutOption into a TimeoutOption instance.
	/// </summary>
	public class TimeoutOptionJsonDeserializer : BaseOptionJsonDeserializer
	{
		/// <summary>
		/// Constructs a TimeoutOptionJsonDeserializer instance
		/// </summary>
		/// <param name="triggerDeserializer">The JSON deserializer for triggers</param>
		/// <param name="getPremiumTier">A closure which takes a premium tier ID and 
		/// returns the corresponding premium tier instance</param>
		/// <param name="getLocalizedTextSource">A closure that returns the current localized
		/// text source</param>
		public TimeoutOptionJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, Func<string, PremiumTier> getPremiumTier, Func<ILocalizedTextSource> getLocalizedTextSource) : base(triggerDeserializer, getPremiumTier)
		{
			_getLocalizedTextSource = getLocalizedTextSource;
		}

		/// <summary>
		/// Unlike the other option types, the premium tier getter is not passed on, so timeout
		/// options never carry a premium tier.
		/// </summary>
		protected override IOption CreateOption(string id, ITrigger trigger, JToken json, Func<PremiumTier> getPremiumTier = null)
		{
			var optionTextContentID = json.Value<string>("textContentId");
			var followUpTextContentID = json.Value<string>("followUpTextContentId");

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

			// If "duration" is absent, the read returns the float default of 0.
			var duration = json.Value<float>("duration");

			var typeString = json.Value<string>("timeoutType");

			return new TimeoutOption(id, trigger, getOptionText, getFollowUpText, duration, ReadTypeFromString(typeString));
		}

		/// <summary>
		/// Only the exact lowercase string "select" gives Select; "disable", null and any unknown
		/// string all map to Disable.
		/// </summary>
		private TimeoutOption.TimeoutType ReadTypeFromString(string typeString)
		{
			switch (typeString)
			{
				case "select":
					return TimeoutOption.TimeoutType.Select;
				case "disable":
				default:
					return TimeoutOption.TimeoutType.Disable;
			}
		}

		private readonly Func<ILocalizedTextSource> _getLocalizedTextSource;
	}
}
