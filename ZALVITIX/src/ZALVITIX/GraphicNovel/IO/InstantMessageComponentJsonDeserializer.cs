/*
 * Builds an InstantMessageComponent from its ID, a background asset lookup, its end trigger and
 * its messages. The background instance ID is mapped to an asset ID through the injected function,
 * but only when the component asks for it. The end trigger is the first "module-end" entry under
 * "triggers", or null if there is none. Each entry under "messages" is deserialized and appended
 * in order.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Components;
using System;

namespace ZALVITIX.GraphicNovel.IO
{
	public class InstantMessageComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
	{
		private readonly IJsonDeserializer<ITrigger> _triggerDeserializer;
		private readonly IJsonDeserializer<IMessage> _messageDeserializer;
		private readonly Func<string, string> _getAssetIdForInstanceId;

		public InstantMessageComponentJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer,
			IJsonDeserializer<IMessage> messageDeserializer, Func<string, string> getAssetIdForInstanceId)
		{
			_triggerDeserializer = triggerDeserializer;
			_messageDeserializer = messageDeserializer;
			_getAssetIdForInstanceId = getAssetIdForInstanceId;
		}
		public IModuleComponent FromJson(JToken json)
		{
			string id = json.Value<string>("id");
			string backgroundImageInstanceID = json.Value<string>("backgroundAssetInstanceId");
			// The instance ID is captured in a closure, so each call runs the lookup again against
			// the current mapping.
			var imc = new InstantMessageComponent(id, () =>
			{
				return _getAssetIdForInstanceId.Invoke(backgroundImageInstanceID);
			}, ReadEndTrigger(json));

			JToken messages = json["messages"];
			foreach (var messageJson in messages)
			{
				var message = _messageDeserializer.FromJson(messageJson);
				imc.AddMessage(message);
			}
			return imc;
		}
		
		/// <summary>
		/// Returns the deserialized first "module-end" trigger and skips all other types; with no
		/// match the result is null.
		/// </summary>
		private ITrigger ReadEndTrigger(JToken json)
		{
			var triggerListJson = json.Value<JArray>("triggers");
			foreach (var triggerJson in triggerListJson)
			{
				var type = triggerJson.Value<string>("type");
				if (type == "module-end")
				{
					return _triggerDeserializer.FromJson(triggerJson);
				}
			}

			return null;
		}
		
	}
}
