/*
 * Tracks which configured languages are supported and which one is selected. Configured language
 * data comes in through Settings. A language becomes supported only through AddSupportedLanguage,
 * and only supported languages can be selected. RequestChangeLanguage either selects a language at
 * once and raises LanguageChangedEvent, or keeps a configured but not yet supported language
 * pending until AddSupportedLanguage adds it. SelectedLanguage falls back from the chosen language
 * to the device language, then to the configured default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Localization
{
    public class LanguageSettingsController : ILanguageSettingsController
    {
        /// <summary>
        /// languageDataArray is the full set of configured languages, and defaultLanguageID must
        /// equal one of their IDs for a default to be found.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public string defaultLanguageID;
            public LanguageData[] languageDataArray;
        }

        /// <summary>
        /// Holds the last language actually applied; it is null until a supported language is
        /// requested or a pending request is met.
        /// </summary>
        private ILanguageData _selectedlanguage;
        private ILanguageData[] _languageDataArray;
        /// <summary>
        /// Starts empty, so nothing counts as supported until AddSupportedLanguage is called; its
        /// order defines the indices used by LanguageDisplayNames and RequestChangeLanguage(int).
        /// </summary>
        private List<ILanguageData> _supportedLanguages;
        private ILanguageData _defaultLanguage;
        private ILanguageData _systemLanguage;
        /// <summary>
        /// Holds at most one pending request; a newer request for another unsupported language
        /// replaces it.
        /// </summary>
        private ILanguageData _requestedLanguage;

        public event Action LanguageChangedEvent;

        public ILanguageData SelectedLanguage
        {
            get
            {
                // If the player's choice is supported, it wins; otherwise a supported device
                // language is used; otherwise the default is returned, even when it is unsupported
                // or null.
                if (_selectedlanguage != null && IsLanguageSupported(_selectedlanguage.ID))
                    return _selectedlanguage;
                else if (_systemLanguage != null && IsLanguageSupported(_systemLanguage.ID))
                    return _systemLanguage;
                else
                    return _defaultLanguage;
            }
        }

        public string[] LanguageDisplayNames
        {
            get
            {
                // Rebuilt from the supported list on every read, so index i here is the same index
                // that RequestChangeLanguage(int) expects.
                string[] displayNamesArray = new string[_supportedLanguages.Count];
                for (int i = 0; i < displayNamesArray.Length; ++i)
                {
                    displayNamesArray[i] = _supportedLanguages[i].DisplayName;
                }

                return displayNamesArray;
            }
        }

        public LanguageSettingsController(Settings settings)
        {
            _supportedLanguages = new List<ILanguageData>();
            // The array must be assigned before the two lookups below, because both scan it.
            _languageDataArray = settings.languageDataArray;
            _defaultLanguage = GetLanguageDataForID(settings.defaultLanguageID);
            // Application.systemLanguage is an enum, so its name (for example "English") is
            // compared with each entry's SystemName; the result is null if no entry matches.
            _systemLanguage = GetLanguageDataForSystemName(Application.systemLanguage.ToString());
        }

        public bool IsLanguageSupported(string languageID)
        {
            // Requires both a configured entry with this ID and a matching entry in the supported
            // list.
            var isLanguageSupported = HasLanguageDataForID(languageID) && _supportedLanguages.Exists(data => data.ID == languageID);
            return isLanguageSupported;
        }

        /// <summary>
        /// Unknown IDs are ignored. A configured but unsupported language is remembered and
        /// applied once it is added.
        /// </summary>
        public void RequestChangeLanguage(string languageID)
        {
            ILanguageData languageData = GetLanguageDataForID(languageID);

            if (languageData != null)
            {
                if (IsLanguageSupported(languageData.ID))
                {
                    SetLanguage(languageData);
                    // The event is raised only on this path; storing a pending request does not
                    // raise it.
                    OnLanguageChanged();
                }
                else
                {
                    _requestedLanguage = languageData;
                }  
            }
        }

        public void RequestChangeLanguage(int languageIndex)
        {
            // Indices past the end of the supported list are ignored.
            if (languageIndex >= _supportedLanguages.Count)
                return;

            string languageID = _supportedLanguages[languageIndex].ID;
            RequestChangeLanguage(languageID);
        }

        public void AddSupportedLanguage(string languageID)
        {
            // Adding an already supported language does nothing, so the list never holds
            // duplicates.
            if (IsLanguageSupported(languageID))
                return;

            if (!HasLanguageDataForID(languageID))
            {
                Debug.LogError("Unable to add supported language " + languageID + ": missing language data.");
                return;
            }

            ILanguageData languageData = GetLanguageDataForID(languageID);
            _supportedLanguages.Add(languageData);

            // A pending request for this exact language is applied now and then cleared.
            if (_requestedLanguage != null && _requestedLanguage.ID == languageID)
            {
                SetLanguage(languageData);
                _requestedLanguage = null;
            }
        }

        private void OnLanguageChanged()
        {
            // The null check covers the case where nothing has subscribed.
            if (LanguageChangedEvent != null)
                LanguageChangedEvent();
        }

        /// <summary>
        /// Returns the first match, so duplicate IDs resolve to the earlier entry.
        /// </summary>
        private ILanguageData GetLanguageDataForID(string languageID)
        {
            foreach (var data in _languageDataArray)
            {
                if (data.ID == languageID)
                    return data;
            }

            return null;
        }

        private ILanguageData GetLanguageDataForSystemName(string systemName)
        {
            foreach (var data in _languageDataArray)
            {
                // The first entry whose SystemName matches wins; the result is null when none
                // matches.
                if (data.SystemName == systemName)
                    return data;
            }

            return null;
        }

        private ILanguageData GetLanguageDataForDisplayName(string displayName)
        {
            foreach (var data in _languageDataArray)
            {
                if (data.DisplayName == displayName)
                    return data;
            }

            return null;
        }

        private void SetLanguage(ILanguageData data)
        {
            _selectedlanguage = data;
        }

        private bool HasLanguageDataForID(string languageID)
        {
            // Checks only the configured array, not the supported list.
            var hasLanguageData = Array.Exists(_languageDataArray, data => data.ID == languageID);
            return hasLanguageData;
        }
    }
}
