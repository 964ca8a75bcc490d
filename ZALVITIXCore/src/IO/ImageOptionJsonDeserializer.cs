using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.IO
{
	/// <summary>
	/// An ImageOptionJsonDeserializer instance can deserialize a legacy JSON 
	/// representation of an ImageOption into an ImageOption instance.
	/// </summary>
	public class ImageOptionJsonDeserializer : BaseOptionJsonDeserializer
	{
		/// <summary>
		/// Constructs an ImageOptionJsonDeserializer instance
		/// </summary>
		/// <param name="triggerDeserializer">The JSON deserializer for triggers</param>
		/// <param name="getPremiumTier">A closure which takes a premium tier ID and 
		/// returns the corresponding premium tier instance</param>
		/// <param name="getAssetIdForInstanceId">A closure which takes an asset instance
		/// ID and returns the ID of the asset the instance refers to</param>
		/// <param name="getLocalizedTextSource">A closure that returns the current localized
		/// text source</param>
		public ImageOptionJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, Func<string, PremiumTier> getPremiumTier, Func<string, string> getAssetIdForInstanceId, Func<ILocalizedTextSource> getLocalizedTextSource) : base(triggerDeserializer, getPremiumTier)
		{
			_getAssetIdForInstanceId = getAssetIdForInstanceId;
			_getLocalizedTextSource = getLocalizedTextSource;
		}

		/// <summary>
		/// The asset lookup and the confirm text are both left as closures and resolved only when
		/// the option reads them.
		/// </summary>
		protected override IOption CreateOption(string id, ITrigger trigger, JToken json, Func<PremiumTier> getPremiumTier = null)
		{
			var imageAssetInstanceID = json.Value<string>("imageAssetInstanceId");
			var confirmTextContentID = json.Value<string>("confirmContentId");

			// The localized text source is fetched again on every call, so a change of language
			// takes effect without reloading; if no source is available the text is null.
			Func<string> getConfirmText = () =>
			{
				var localizedTextSource = _getLocalizedTextSource();
				return localizedTextSource?.GetLocalizedText(confirmTextContentID);
			};

			// The instance ID is captured and mapped to an asset ID only when the option asks for
			// its image.
			return new ImageOption(id, trigger, () => _getAssetIdForInstanceId(imageAssetInstanceID), getConfirmText, getPremiumTier);
		}

		private readonly Func<string, string> _getAssetIdForInstanceId;
		private readonly Func<ILocalizedTextSource> _getLocalizedTextSource;
	}
}
