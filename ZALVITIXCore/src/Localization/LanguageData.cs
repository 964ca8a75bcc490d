/*
 * Serialized asset describing one language: an ID used for lookups, a system name compared with
 * the device language, and a display name shown in language lists.
 */
using ZALVITIX.Core.Assets;
using UnityEngine;

namespace ZALVITIX.Core.Localization
{
    [CreateAssetMenu(fileName = "NewLanguageData", menuName = "Gamebook/Language Data")]
    public class LanguageData : ScriptableObject, ILanguageData
    {
        [SerializeField] private string _id;
        [SerializeField] private string _systemName;
        [SerializeField] private string _displayName;

        public string ID { get { return _id; } }
        public string SystemName { get { return _systemName; } }
        public string DisplayName { get { return _displayName; } }
    }
}
