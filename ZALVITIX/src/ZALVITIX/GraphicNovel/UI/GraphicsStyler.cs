/*
 * Colors a list of UI Graphics from entries in ColorSettingsData, each entry naming a palette id
 * and a variant. The styler registers with GraphicsManager in Awake, which throws if the manager
 * is not initialized. GraphicsManager replies by calling UpdateColorSettings.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    public class GraphicsStyler : MonoBehaviour
    {
        private ColorSettingsData _colorSettingsData;

        [System.Serializable]
        public class GraphicColorScheme
        {
            public Graphic Graphic;
            public string ColorPaletteId;
            public int ColorVariant;
            /// <summary>
            /// Used only to recover a palette id when the stored one is no longer valid.
            /// </summary>
            public int PaletteIndex;
        }

        [SerializeField]
        private List<GraphicColorScheme> _graphicColorSchemes = new List<GraphicColorScheme>();

        #region API

        public void Awake()
        {
            GraphicsManager.RegisterStyler(this);
        }

        public void UpdateColorSettings(ColorSettingsData colorSettings)
        {
            _colorSettingsData = colorSettings;

            foreach (GraphicColorScheme colorScheme in _graphicColorSchemes)
            {
                // An unknown id is logged. When PaletteIndex maps to a non-empty id, that id
                // replaces the stored one in the serialized entry, so later updates use it
                // directly.
                if(!_colorSettingsData.IsPaletteIdValid(colorScheme.ColorPaletteId))
                {
                    Debug.LogError("GraphicsStyler: invalid colorpalette Id: '" + colorScheme.ColorPaletteId + "'!", this);

                    string newId = string.Empty;
                    if(_colorSettingsData.IndexToPaletteId(colorScheme.PaletteIndex, out newId) && !string.IsNullOrEmpty(newId))
                    {
                        Debug.LogWarning("GraphicsStyler: Resetting old id: '" + colorScheme.ColorPaletteId + "' to indexed '" + newId + "'!", this);

                        colorScheme.ColorPaletteId = newId;
                    }
                }

                // Entries without a Graphic are skipped only after the id check, so their ids can
                // still be repaired.
                if(colorScheme.Graphic != null && colorSettings != null)
                {
                    colorScheme.Graphic.color = _colorSettingsData.GetColor(colorScheme.ColorPaletteId, colorScheme.ColorVariant);
                }
            }
        }

        #endregion
    }
}
