using System;

using ZALVITIX.Core.Components;

using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.Options;

namespace ZALVITIX.Core.IO
{
	/// <summary>
	/// Abstract class for all JSON deserializers supporting IOption instances 
	/// </summary>
	public abstract class BaseOptionJsonDeserializer : IJsonDeserializer<IOption>
	{
		/// <summary>
		/// Creates a base option instance.
		/// </summary>
		/// <returns>An instance of the option class specific to this option type</returns>
		/// <param name="id">Identifier of the option</param>
		/// <param name="trigger">Trigger shown when this option is active</param>
		/// <param name="json">JSON data that represents this option</param>
		/// <param name="getPremiumTier">Closure used to retrieve the premium tier the 
		/// option has unlocked when it is selected</param> 
		protected abstract IOption CreateOption(string id, ITrigger trigger, JToken json, Func<Data.PremiumTier> getPremiumTier = null);

		/// <summary>
		/// Both dependencies are held for the lifetime of the deserializer and shared by every
		/// option it reads.
		/// </summary>
		private readonly IJsonDeserializer<ITrigger> _triggerDeserializer;
		private readonly Func<string, Data.PremiumTier> _getPremiumTier;

		/// <summary>
		/// Constructs a BaseOptionJsonDeserializer instance
		/// </summary>
		protected BaseOptionJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, Func<string, Data.PremiumTier> getPremiumTier)
		{
			_triggerDeserializer = triggerDeserializer;
			_getPremiumTier = getPremiumTier;
		}

		public IOption FromJson(JToken json)
		{
			var id = json.Value<string>("id");

			var trigger = _triggerDeserializer.FromJson(json["trigger"]);
			// The premium tier is not resolved here but wrapped in a closure, so the lookup runs
			// only when the option asks for it.
			var premiumTierID = json.Value<string>("premiumTier");

			// This stays null when the option has no "premiumTier" value or when no lookup was
			// supplied, and subclasses then receive no premium getter.
			Func<Data.PremiumTier> getPremiumTier = null;
			if (!string.IsNullOrEmpty(premiumTierID) && _getPremiumTier != null)
			{
				// The closure captures this option's own tier ID, so each option resolves its own
				// tier.
				getPremiumTier = () => _getPremiumTier(premiumTierID);
			}

			return CreateOption(id, trigger, json, getPremiumTier);
		}
	}
}
