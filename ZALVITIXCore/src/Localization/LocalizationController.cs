/*
 * Builds one text table per XML document at construction, keyed by that document's language ID,
 * and registers each language with the settings controller. Lookups then send a content ID to the
 * table of whichever language the settings controller currently reports as selected. Empty text
 * comes back, with a warning, when no language is selected or the selected one has no table.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace ZALVITIX.Core.Localization {
    public class LocalizationController : ILocalizedTextSource {
        private ILanguageSettingsController _languageSettingsController;
        private Dictionary<string, ILocalizedTextSource> _textSources;

        public LocalizationController(ILanguageSettingsController languageSettingsController, IEnumerable<XmlDocument> localizedTextFiles) {
            if(languageSettingsController == null) {
                throw new ArgumentNullException("languageSettingsController");
            }
            // Must be assigned before the loop, because ReadLocalizedText calls
            // AddSupportedLanguage on it for every document.
            _languageSettingsController = languageSettingsController;
            _textSources = new Dictionary<string, ILocalizedTextSource>();
            foreach(var xmlDoc in localizedTextFiles) {
                ReadLocalizedText(xmlDoc);
            }
        }

        public string GetLocalizedText(string contentID) {
            if(!IsCurrentLanguageSet()) {
                return string.Empty;
            }
            string currentLanguage = _languageSettingsController.SelectedLanguage.ID;
            if(!_textSources.ContainsKey(currentLanguage)) {
                Debug.LogWarning("LocalizationController doesn't have localized content for currently selected language: " + currentLanguage);
                return string.Empty;
            }
            return _textSources[currentLanguage].GetLocalizedText(contentID);
        }

        private void ReadLocalizedText(XmlDocument xmlDoc) {
            ILocalizedTextSource result = LocalizedTextXmlReader.ReadLocalizedText(xmlDoc);
            string languageID = LocalizedTextXmlReader.ReadLanguageID(xmlDoc);
            // A second document with the same language ID makes Add throw and aborts construction,
            // before that language is registered again.
            _textSources.Add(languageID, result);
            _languageSettingsController.AddSupportedLanguage(languageID);
        }

        private bool IsCurrentLanguageSet() {
            if(_languageSettingsController.SelectedLanguage == null) {
                Debug.LogWarning("LocalizationController requires the current language from ILanguageSettingsController but it is not set.");
                return false;
            }
            return true;
        }
    }
}
