/*
 * Stores the default font settings, the optional theme font settings and a global size multiplier
 * in static fields, and pushes the right settings into each FontStyler that registers. Init must
 * run first. A styler that registers earlier is skipped silently and keeps its current font.
 */
using System;
using UnityEngine;


namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    public static class FontManager
    {
        public static float GlobalFontSizeMultiplier;

        static FontSettingsData _defaultFontSettings;
        static FontSettingsData _themeFontSettings;

        static bool _isInitialized;

        public static FontSettingsData ThemeFontSettings
        {
            get
            {
                // Falls back to the default settings whenever no theme settings have been stored.
                if (_themeFontSettings != null)
                {
                    return _themeFontSettings;
                }
                return _defaultFontSettings;
            }
        }

        public static void Init(FontSettingsData defaultFontSettings, float globalFontSize, FontSettingsData themeFontSettings = null)
        {
            if (defaultFontSettings == null) throw new ArgumentNullException("defaultFontSettings");

            _isInitialized = true;

            _defaultFontSettings = defaultFontSettings;
            GlobalFontSizeMultiplier = globalFontSize;

            if (themeFontSettings != null)
            {
                _themeFontSettings = themeFontSettings;
            }
        }

        public static void RegisterStyler(FontStyler styler)
        {
            if (!_isInitialized)
            {
                return;
            }

            // A styler gets the theme settings only if it is marked themable and theme settings
            // exist; otherwise it gets the defaults.
            if (styler.IsThemableUi && _themeFontSettings != null)
            {
                styler.UpdateFontSettings(_themeFontSettings);
                return;
            }

            styler.UpdateFontSettings(_defaultFontSettings);
        }
    }
}
