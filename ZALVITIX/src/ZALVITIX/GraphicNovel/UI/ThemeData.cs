/*
 * Top-level theme asset that bundles references to the color, prefab, font and animation settings
 * assets plus a title, all exposed read-only. Font settings sit under an Optional header, so
 * readers of FontSettings should expect it may be unassigned.
 */
using ZALVITIX.Mobile.Randomization;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.UI
{
    [CreateAssetMenu(fileName = "Ingame UI Theme", menuName = "Ui Theme/Theme")]
    public class ThemeData : ScriptableObject
    {
        [SerializeField]
        private ColorSettingsData _colorSettings;

        [SerializeField]
        private UiPrefabData _themeUiPrefabs;

        [SerializeField]
        [Header("Optional")]
        private FontSettingsData _fontSettings;

        [SerializeField]
        private AnimationSettingsData _animationSettingsData;

        /// <summary>
        /// Starts empty rather than null, so Title returns an empty string when no title was set.
        /// </summary>
        [SerializeField]
        private string _themeTitle = string.Empty;

        public string Title
        {
            get { return _themeTitle; }
        }

        public FontSettingsData FontSettings
        {
            get { return _fontSettings; }
        }

        public ColorSettingsData ColorSettings
        {
            get { return _colorSettings; }
        }

        public UiPrefabData ThemeUiPrefabs
        {
            get { return _themeUiPrefabs; }
        }
        
        public AnimationSettingsData AnimationSettingsData
        {
            get { return _animationSettingsData; }
        }
    }
}
