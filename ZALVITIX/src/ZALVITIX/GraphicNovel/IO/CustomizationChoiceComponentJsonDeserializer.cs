/*
 * Builds a customization choice component from JSON. It reads the ID, the asset ID and the
 * question content ID, passes each option through the injected option deserializer, and wraps the
 * results in a CustomizationChoiceComponent. The component is typed by the required component
 * type, but every type string, known or not, currently yields one typed for
 * IGraphicNovelCharacter.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Components;

namespace ZALVITIX.GraphicNovel.IO
{
	public class CustomizationChoiceComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
	{
		private readonly IJsonDeserializer<IOption> _optionDeserializer;
		private readonly AssetManager _assetManager;
		private readonly Func<ILocalizedTextSource> _getLocalizedTextSource;
		private readonly IPremiumOptionChecker _premiumOptionChecker;

		public CustomizationChoiceComponentJsonDeserializer(IJsonDeserializer<IOption> optionDeserializer,
			AssetManager assetManager, Func<ILocalizedTextSource> getLocalizedTextSource, IPremiumOptionChecker premiumOptionChecker)
		{
			_optionDeserializer = optionDeserializer;
			_assetManager = assetManager;
			_getLocalizedTextSource = getLocalizedTextSource;
			_premiumOptionChecker = premiumOptionChecker;
		}
		
		public IModuleComponent FromJson(JToken json)
		{
			// Only the first entry of "requiredComponentTypes" is read, so the array must hold at
			// least one element.
			string type = json.Value<JArray>("requiredComponentTypes")[0].Value<string>();
			switch (type)
			{
				case "graphic-novel-character":
					return CreateComponent<IGraphicNovelCharacter>(json);

				default:
					return CreateComponent<IGraphicNovelCharacter>(json);
			}
		}

		private IModuleComponent CreateComponent<T>(JToken json) where T : class, IAssetInstance
		{
			string id = json.Value<string>("id");
			string assetId = json.Value<string>("assetId");
			string questionTextContentID = json.Value<string>("questionContentId");
			// The text source is fetched each time the question text is requested, so a later
			// change of localization source shows through; a null source gives null text.
			Func<string> getQuestionText = () => _getLocalizedTextSource.Invoke()?.GetLocalizedText(questionTextContentID);

			var options = new List<IOption>();
			JToken optionsJson = json["options"];
			// Options keep the order of the JSON array and are handed to the component as one
			// list.
			foreach(JToken optionJson in optionsJson)
			{
				options.Add(_optionDeserializer.FromJson(optionJson));
			}
						
			return new CustomizationChoiceComponent<T>(id, getQuestionText, options, assetId, _assetManager, _premiumOptionChecker);
		}
	}
}
