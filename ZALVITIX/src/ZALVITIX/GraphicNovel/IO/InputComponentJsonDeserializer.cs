/*
 * Builds an input component from the prompt text, the marker IDs listed under "inputTargets" and
 * the first trigger under "triggers". The marker lookup function is passed through for the
 * component to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Triggers;
using ZALVITIX.GraphicNovel.Components;

namespace ZALVITIX.GraphicNovel.IO
{
	public class InputComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
	{
		public const string Key = "input";
		
		private readonly IJsonDeserializer<ITrigger> _triggerDeserializer;
		private readonly Func<string, IMarker> _getMarker;
		private readonly Func<ILocalizedTextSource> _getLocalizedTextSource;

		public InputComponentJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, Func<string, IMarker> getMarker,
			Func<ILocalizedTextSource> getLocalizedTextSource)
		{
			_triggerDeserializer = triggerDeserializer;
			_getMarker = getMarker;
			_getLocalizedTextSource = getLocalizedTextSource;
		}
		
		public IModuleComponent FromJson(JToken json)
		{
			string id = json.Value<string>("id");
			string textContentID = json.Value<string>("textContentId");
			string defaultText = json.Value<string>("text");
			// With no text source factory, the plain "text" value is shown. Otherwise it shows the
			// localized text for "textContentId", which is null when the factory returns null.
			Func<string> getText = () => _getLocalizedTextSource != null
				? _getLocalizedTextSource.Invoke()?.GetLocalizedText(textContentID)
				: defaultText;
			// The list is presized to the number of targets, and each target adds its "markerId"
			// in order.
			var targets = new List<string>(json.Value<JArray>("inputTargets").Count());
			foreach (var target in json.Value<JArray>("inputTargets"))
			{
				targets.Add(target.Value<string>("markerId"));
			}

			// Only the first trigger is used, so "triggers" must hold at least one entry.
			var triggerJson = json.Value<JArray>("triggers")[0];
			var trigger = _triggerDeserializer.FromJson(triggerJson);
			return new InputComponent(id, getText, targets, trigger, _getMarker);
		}
	}
}
