/*
 * Theme font asset mapping each FontStyle to a FontData bundle of TextMesh Pro font, size, color
 * and spacing. FontData can be filled in the inspector or built in code, either from full values
 * or from a resource name and an HTML color string.
 */
using TMPro;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.UI
{
    [CreateAssetMenu(fileName = "FontSettings", menuName = "Ui Theme/Font Settings")]
    public class FontSettingsData : ScriptableObject
    {
        [SerializeField]
        [Header("Font Styles")]
        private FontData _paragraphRegularFontData;

        [SerializeField]
        private FontData _headlineFontData;

        [SerializeField]
        private FontData _specialFontData;

        /// <summary>
        /// Any value outside the three enum members reaches the final return, e.g. (FontStyle)7
        /// yields the paragraph data.
        /// </summary>
        public FontData GetFontDataForType(FontStyle fontstyle)
        {
            switch (fontstyle)
            {
                case FontStyle.Paragraph:
                    return _paragraphRegularFontData;

                case FontStyle.Headline:
                    return _headlineFontData;

                case FontStyle.Special:
                    return _specialFontData;
            }

            return _paragraphRegularFontData;
        }

        [System.Serializable]
        public class FontData
        {
            /// <summary>
            /// fontResourceName is appended to this prefix, so fonts must sit in this subfolder of
            /// a Resources folder.
            /// </summary>
            private const string FontResourcePath = "Textmesh Pro Fontassets/";

            [SerializeField]
            private TMP_FontAsset _font;

            [SerializeField]
            private int _size;

            [SerializeField]
            private Color _color;

            [SerializeField]
            [Header("Spacing Options")]
            private float _characterSpacing;
            
            [SerializeField]
            private float _wordSpacing;
            
            [SerializeField]
            private float _lineSpacing;
            
            [SerializeField]
            private float _paragraphSpacing;

            public FontData(TMP_FontAsset font, int size, Color color, float characterSpacing,
                float wordSpacing, float lineSpacing, float paragraphSpacing)
            {
                _font = font;
                _size = size;
                _color = color;
                _characterSpacing = characterSpacing;
                _wordSpacing = wordSpacing;
                _lineSpacing = lineSpacing;
                _paragraphSpacing = paragraphSpacing;
            }

            /// <summary>
            /// Spacing fields stay 0 here, and if the color string does not parse the color stays
            /// default(Color), which is transparent black.
            /// </summary>
            public FontData(string fontResourceName, int size, string colorString)
            {
                // Resources.Load returns null when no asset matches the path, which leaves Font
                // null.
                _font = Resources.Load<TMP_FontAsset>(FontResourcePath + fontResourceName);
                _size = size;
                Color newColor;
                // TryParseHtmlString accepts forms such as "#RRGGBB", "#RRGGBBAA" or named colors
                // like "red".
                if (ColorUtility.TryParseHtmlString(colorString, out newColor))
                {
                    _color = newColor;
                }
            }

            public TMP_FontAsset Font
            {
                get { return _font; }
            }

            public int Size
            {
                get { return _size; }
            }

            public Color Color
            {
                get { return _color; }
            }

            public float CharacterSpacing
            {
                get { return _characterSpacing; }
            }

            public float WordSpacing
            {
                get { return _wordSpacing; }
            }

            public float LineSpacing
            {
                get { return _lineSpacing; }
            }

            public float ParagraphSpacing
            {
                get { return _paragraphSpacing; }
            }
        }

        public enum FontStyle
        {
            Paragraph, Headline, Special
        }
    }
}
