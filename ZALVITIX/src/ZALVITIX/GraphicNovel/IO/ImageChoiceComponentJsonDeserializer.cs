/*
 * Supplies the image-choice step of the shared choice component deserializer. Given the component
 * ID and its options, it reads the question content ID and builds an ImageChoiceComponent. The
 * component gets a lazily localized question text and the premium option checker.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Choice;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.Components;

namespace ZALVITIX.GraphicNovel.IO
{
	public class ImageChoiceComponentJsonDeserializer : BaseChoiceComponentJsonDeserializer
	{
		private readonly Func<ILocalizedTextSource> _getLocalizedTextSource;
		private readonly IPremiumOptionChecker _premiumOptionChecker;

		public ImageChoiceComponentJsonDeserializer(IJsonDeserializer<IOption> optionDeserializer,
				Func<ILocalizedTextSource> getLocalizedTextSource, IPremiumOptionChecker premiumOptionChecker) 
			: base(optionDeserializer)
		{
			_getLocalizedTextSource = getLocalizedTextSource;
			_premiumOptionChecker = premiumOptionChecker;
		}

		protected override IModuleComponent CreateComponent(string id, IEnumerable<IOption> options, JToken json)
		{
			string questionTextContentID = json.Value<string>("questionContentId");
			// The text source is looked up on every call, so the text follows the current
			// localization source; a null source yields null.
			Func<string> getQuestionText = () => _getLocalizedTextSource.Invoke()?.GetLocalizedText(questionTextContentID);
			return new ImageChoiceComponent(id, getQuestionText, options, _premiumOptionChecker);
		}
	}
}
