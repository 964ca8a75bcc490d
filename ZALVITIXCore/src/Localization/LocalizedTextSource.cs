/*
 * Holds one language's texts keyed by content ID and answers lookups with empty text when an ID is
 * unknown, null or empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Localization {
    public class LocalizedTextSource : ILocalizedTextSource {
        private Dictionary<string, string> _localizedText;

        public LocalizedTextSource() {
            _localizedText = new Dictionary<string, string>();
        }

        public string GetLocalizedText(string contentID) {
            // Null or empty IDs return empty text without touching the dictionary.
            if(string.IsNullOrEmpty(contentID)) {
                return string.Empty;
            }
            // Unknown IDs also yield empty text, so a missing entry looks the same as an empty
            // translation.
            if(_localizedText.ContainsKey(contentID)) {
                return _localizedText[contentID];
            }
            return string.Empty;
        }

        /// <summary>
        /// The first text added for an ID is kept and later duplicates are dropped with a warning.
        /// A null contentID throws from ContainsKey.
        /// </summary>
        public void AddLocalizedText(string contentID, string text) {
            if(!_localizedText.ContainsKey(contentID)) {
                _localizedText.Add(contentID, text);
            }
            else {
                Debug.LogWarning("LocalizedTextSource already contains entry for content ID: " + contentID);
            }
        }
    }
}
