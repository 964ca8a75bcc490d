// Stand-in for Unity UI (outside code): graphics (Image, RawImage, Text). Nothing is drawn; they
// hold their values, and text reports a measured size for layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The material set, or the shared default UI material.</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public static Material defaultGraphicMaterial { get; } = new Material { name = "Default UI Material" };

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        /// <summary>Fills the mesh to draw (never called: nothing is drawn).</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>The vertices of a graphic's mesh (none are kept: nothing is drawn).</summary>
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>The sprite's pixels per unit over the canvas' reference pixels per unit (100).</summary>
        public float pixelsPerUnit { get { return m_Sprite != null ? m_Sprite.pixelsPerUnit / 100f : 1f; } }

        /// <summary>Sizes the rect to the sprite's pixel size (over pixelsPerUnit).</summary>
        public void SetNativeSize()
        {
            var s = m_Sprite;
            if (s == null) return;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width, s.rect.height) / pixelsPerUnit;
        }

        public float preferredWidth { get { return m_Sprite != null ? m_Sprite.rect.width / pixelsPerUnit : 0f; } }

        public float preferredHeight { get { return m_Sprite != null ? m_Sprite.rect.height / pixelsPerUnit : 0f; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; }

        /// <summary>Width of the text on one line (measured, not rendered).</summary>
        public float preferredWidth
        {
            get { return TextMeasure.Size(m_Text, fontSize, 1f, float.PositiveInfinity).x; }
        }

        /// <summary>Height of the text wrapped to the rect's width.</summary>
        public float preferredHeight
        {
            get { return TextMeasure.Size(m_Text, fontSize, 1f, rectTransform.rect.width).y; }
        }
    }

    /// <summary>Stand-in helper: a text size estimate without a font, rich-text tags left out. CJK
    /// and other wide characters take one em, the rest half an em; a line is 1.2 em high times the
    /// line spacing.</summary>
    internal static class TextMeasure
    {
        public static string StripTags(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            var sb = new System.Text.StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
                if (close > i + 1 && !char.IsWhiteSpace(text[i + 1]))
                {
                    // An inline sprite (TextMesh Pro) stands as one character.
                    if (string.CompareOrdinal(text, i + 1, "sprite", 0, 6) == 0) sb.Append('\uFFFC');
                    i = close;
                    continue;
                }
                sb.Append(text[i]);
            }
            return sb.ToString();
        }

        public static Vector2 Size(string text, float fontSize, float lineSpacing, float wrapWidth)
        {
            var plain = StripTags(text);
            if (plain.Length == 0) return Vector2.zero;
            float widest = 0f, line = 0f;
            int lines = 1;
            foreach (char ch in plain)
            {
                if (ch == '\n')
                {
                    lines++;
                    line = 0f;
                    continue;
                }
                float w = ch >= 0x2E80 ? fontSize : fontSize * 0.5f;
                if (line + w > wrapWidth && line > 0f)
                {
                    lines++;
                    line = 0f;
                }
                line += w;
                widest = Mathf.Max(widest, line);
            }
            return new Vector2(widest, lines * fontSize * 1.2f * lineSpacing);
        }
    }
}
