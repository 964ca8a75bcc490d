// Stand-in for TextMesh Pro (outside code): text components and font assets. Nothing is drawn; the
// text holds its values, counts its characters without rich-text tags and measures its size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_TextInfo
    {
        /// <summary>Characters of the parsed text: tags removed, a sprite tag counting as one.</summary>
        public int characterCount;
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_text = "";
        [System.NonSerialized] private TMP_TextInfo _textInfo;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? "";
                _textInfo = null;
            }
        }

        public TMP_FontAsset font { get; set; }

        public float fontSize { get; set; } = 36f;

        public float characterSpacing { get; set; }

        public float wordSpacing { get; set; }

        /// <summary>Extra line spacing in hundredths of an em.</summary>
        public float lineSpacing { get; set; }

        public float paragraphSpacing { get; set; }

        /// <summary>Left, top, right, bottom.</summary>
        public Vector4 margin { get; set; }

        public int maxVisibleCharacters { get; set; } = 99999;

        public float alpha
        {
            get { return color.a; }
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null) _textInfo = GetTextInfo(m_text);
                return _textInfo;
            }
        }

        public void ForceMeshUpdate()
        {
            _textInfo = GetTextInfo(m_text);
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            return new TMP_TextInfo { characterCount = TextMeasure.StripTags(text).Length };
        }

        /// <summary>The size the text needs when wrapped to the given width, margins included.</summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            var size = TextMeasure.Size(text, fontSize, 1f + lineSpacing / 100f, width - margin.x - margin.z);
            return new Vector2(size.x + margin.x + margin.z, size.y + margin.y + margin.w);
        }

        public float preferredWidth { get { return GetPreferredValues(m_text, float.PositiveInfinity, float.PositiveInfinity).x; } }

        public float preferredHeight { get { return GetPreferredValues(m_text, rectTransform.rect.width, float.PositiveInfinity).y; } }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
