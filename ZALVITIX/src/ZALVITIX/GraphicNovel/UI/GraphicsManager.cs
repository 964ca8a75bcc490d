/*
 * Holds the active ColorSettingsData in a static field and serves colors, color arrays and
 * ColorBlocks by id from it. Init must be called first: RegisterStyler throws until then, and the
 * getters read the stored settings directly.
 */
using ZALVITIX.Core;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    public static class GraphicsManager
    {
        public static bool IsInitialized = false;

        static ColorSettingsData _colorSettings;

        public static void Init(ColorSettingsData colorSettings)
        {
            if (colorSettings == null) throw new ArgumentNullException("colorSettings");

            IsInitialized = true;
            _colorSettings = colorSettings;
        }

        #region API

        /// <summary>
        /// Colors a GraphicsStyler right away by handing it the current settings.
        /// </summary>
        public static void RegisterStyler(GraphicsStyler styler)
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("You must call FontManager.Init() before registering any stylers.");
            }

            styler.UpdateColorSettings(_colorSettings);
        }

        /// <summary>
        /// variant selects among the colors stored under one id, with 0 as the default.
        /// </summary>
        public static Color GetColor(string id, int variant = 0)
        {
            return ColorSettings.GetColor(id, variant);
        }

        public static Color[] GetColors(string id)
        {
            return ColorSettings.GetColors(id);
        }

        public static ColorBlock GetColorBlock(string id)
        {
            return ColorSettings.GetColorBlock(id);
        }

        public static ColorSettingsData ColorSettings
        {
            get { return _colorSettings; }
        }

        #endregion
    }
}
