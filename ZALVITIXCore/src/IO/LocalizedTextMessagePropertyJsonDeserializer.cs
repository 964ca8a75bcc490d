/*
 * Builds message properties whose text is fetched through a closure over the property JSON. The
 * text is looked up again each time the property asks for it, not once at load.
 */
using System;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.IO
{
    public class LocalizedTextMessagePropertyJsonDeserializer : BaseMessagePropertyJsonDeserializer
    {
        protected Func<ILocalizedTextSource> _getLocalizedTextSource;

        public LocalizedTextMessagePropertyJsonDeserializer(Func<ILocalizedTextSource> getLocalizedTextSource)
        {
            _getLocalizedTextSource = getLocalizedTextSource;
        }

        /// <summary>
        /// Whichever source produced the text, the result always goes through
        /// TextUtils.ConvertGamebookTextStyles.
        /// </summary>
        protected string GetLocalizedText(JToken messagePropertyJson)
        {
            string textContentId = messagePropertyJson.Value<string>("textContentId");
            string text          = messagePropertyJson.Value<string>("text");
            // use LocalizedTextSource if assigned, else Engine text placeholder
            string resultText = _getLocalizedTextSource != null ? _getLocalizedTextSource()?.GetLocalizedText(textContentId) : text;
            return TextUtils.ConvertGamebookTextStyles(resultText);
        }

        protected override IMessageProperty CreateMessageProperty(string type, string usage, JToken messagePropertyJson)
        {
            Func<string> getLocalizedText = () => GetLocalizedText(messagePropertyJson);
            return new LocalizedTextMessageProperty(type, usage, getLocalizedText);
        }
    }
}
