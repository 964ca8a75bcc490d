/*
 * Applies the font asset, spacing, size and color from a FontSettingsData entry to the TextMeshPro
 * text on the same GameObject; the serialized style picks the entry. The styler registers with
 * FontManager in Awake and on every inspector change. FontManager answers by calling
 * UpdateFontSettings with either the theme or the default settings.
 */
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;

using TMPro;


namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class FontStyler : MonoBehaviour
    {
        [SerializeField]
        private FontSettingsData.FontStyle _fontStyle;

        private FontSettingsData _fontSettings;

        [SerializeField]
        private bool _isThemableUi = true;
        public bool IsThemableUi
        {
            get
            {
                return _isThemableUi;
            }
        }
        private TMP_Text _text;

        [SerializeField]
        private bool _variableFontSize = true;

        [SerializeField]
        private float _fontSizeMultiplier = 1.0f;

        [SerializeField]
        private StyleMode _colorStyle = StyleMode.Default;

        [SerializeField]
        private Color _color = Color.white;

        /// <summary>
        /// Fetches and caches the component lazily, so calls from OnValidate or FontManager find it
        /// even when Awake has not run yet.
        /// </summary>
        private TMP_Text Text
        {
            get
            {
                if (_text == null)
                {
                    _text = GetComponent<TMP_Text>();
                }
                return _text;
            }
        }

        #region API

        public void Awake()
        {
            if (Text == null)
            {
                Debug.LogError("No Text component found in UiTextStyler: " + gameObject.name, this);
            }

            FontManager.RegisterStyler(this);
        }

        /// <summary>
        /// Registering again here lets inspector edits to the style, multiplier or color show right
        /// away in the editor, since the class runs in edit mode.
        /// </summary>
        public void OnValidate()
        {
            FontManager.RegisterStyler(this);
        }

        public void UpdateFontSettings(FontSettingsData settings)
        {
            if (Text != null)
            {
                _fontSettings = settings;

                FontSettingsData.FontData font = _fontSettings.GetFontDataForType(_fontStyle);
                // A style that is missing from the settings leaves the text unchanged.
                if (font != null)
                {
                    Text.font = font.Font;

                    Text.characterSpacing = font.CharacterSpacing;
                    Text.wordSpacing = font.WordSpacing;
                    Text.lineSpacing = font.LineSpacing;
                    Text.paragraphSpacing = font.ParagraphSpacing;

                    if (_variableFontSize)
                    {
                        // The size is truncated to an integer; e.g. size 24, multiplier 1.5 and
                        // global 0.9 give 32.4, which is stored as 32.
                        Text.fontSize = (int)(font.Size * _fontSizeMultiplier * FontManager.GlobalFontSizeMultiplier);
                    }
                    else
                    {
                        Text.fontSize = (int)(font.Size * _fontSizeMultiplier);
                    }

                    // Override uses the serialized color, Default uses the font entry's color, and
                    // any other mode leaves the text color as it is.
                    if(_colorStyle == StyleMode.Override)
                    {
                        Text.color = _color;
                    } 
                    else if(_colorStyle == StyleMode.Default)
                    {
                        Text.color = font.Color;
                    }


                }
            }
            else
            {
                Debug.LogError("No Text component found in UiTextStyler: " + gameObject.name, this);
            }
        }

        #endregion
    }
}
