/*
 * Scene component that feeds its serialized defaults and its current ThemeData into FontManager,
 * GraphicsManager, PrefabManager and AnimationSettingsManager. It reinitializes them in Awake, on
 * every inspector change, and when SwitchTheme swaps the theme, so the managers hold the values of
 * the latest call.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    public class ThemeManager : MonoBehaviour
    {
        #region Attributes

        [Header("Defaults")]
        [SerializeField]
        private FontSettingsData _fontSettings;
        [SerializeField]
        private AnimationSettingsData _animationSettingsData;

        [Header("Customization Theme")]
        [SerializeField]
        private ThemeData _themeData;

        [SerializeField]
        private float _globalFontSizeMultiplier = 1.0f;
        #endregion

        public ThemeData ThemeData
        {
            get
            {
                return _themeData;
            }
        }

        public FontSettingsData FontSettings
        {
            get
            {
                return _fontSettings;
            }
        }

        /// <summary>
        /// Stores the new theme and reinitializes; a null theme leaves every manager as it was.
        /// </summary>
        public void SwitchTheme(ThemeData themeData)
        {
            _themeData = themeData;

            Initialize();
        }

        void Awake()
        {
            Initialize();
        }

        void OnValidate()
        {
            Initialize();
        }

        /// <summary>
        /// Each part of the theme is checked on its own, so a theme without color settings or
        /// prefabs leaves the earlier GraphicsManager or PrefabManager data in place.
        /// </summary>
        void Initialize()
        {
            // First set Default Styling Settings if not null
            if (_themeData != null)
            {
                // MANAGERS
                if (_fontSettings != null)
                {
                    // The font manager needs the default asset; the theme's font settings are
                    // optional and override the defaults only when they are non-null.
                    FontManager.Init(_fontSettings, _globalFontSizeMultiplier, _themeData.FontSettings);
                }

                if (_themeData.ColorSettings != null)
                {
                    GraphicsManager.Init(_themeData.ColorSettings);
                }

                if (_themeData.ThemeUiPrefabs != null)
                {
                    PrefabManager.Init(_themeData.ThemeUiPrefabs);
                }

                // HELPER CLASSES
                AnimationSettingsManager.Init(_animationSettingsData, _themeData.AnimationSettingsData);
            }
        }
    }
}
