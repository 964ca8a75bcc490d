/*
 * Builds a GraphicNovelComponent from its ID, its end trigger and its messages. The end trigger is
 * the first entry in "triggers" whose type is "module-end", passed to the trigger deserializer.
 * Other triggers are ignored, and with no match the end trigger is null. Each entry under
 * "messages" goes through the message deserializer and is added in array order.
 */
using ZALVITIX.Core.Choice;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Components;

namespace ZALVITIX.GraphicNovel.IO
{
	public class GraphicNovelComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
	{
		private readonly IJsonDeserializer<ITrigger> _triggerDeserializer;
		private readonly IJsonDeserializer<IMessage> _messageDeserializer;
		
		public GraphicNovelComponentJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer,
			IJsonDeserializer<IMessage> messageDeserializer)
		{
			_triggerDeserializer = triggerDeserializer;
			_messageDeserializer = messageDeserializer;
		}
		#region IJsonDeserializer implementation
		public IModuleComponent FromJson (JToken json)
		{
			string id = json.Value<string> ("id");
			var triggerListJson = json.Value<JArray>("triggers");
			var gnc = new GraphicNovelComponent (id, ReadEndTrigger(json));

			JToken messages = json ["messages"];
			foreach (JToken messageJson in messages) {
				IMessage message = _messageDeserializer.FromJson (messageJson);
				gnc.AddMessage (message);
			}
			return gnc;
		}
		#endregion

		/// <summary>
		/// Stops at the first "module-end" match, so any later match is never read.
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
