using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the screen shows: the texts, buttons, sliders and input fields of active objects under
    /// a canvas (a canvas group at alpha 0 hides what is below it; a text at alpha 0 is not shown, a
    /// text being revealed shows its visible part), the image files shown, the sounds playing, then
    /// what the immediate-mode GUI drew.
    /// </summary>
    public static class ScreenText
    {
        public static List<string> Lines()
        {
            var lines = new List<string>();
            foreach (var root in Roots())
                Walk(root.transform, lines);
            foreach (var drawn in Engine.DrawGUI())
                if (!string.IsNullOrEmpty(drawn)) lines.Add("gui: " + drawn.Replace("\n", " / "));
            return lines;
        }

        /// <summary>What one part of the screen shows.</summary>
        public static List<string> Lines(Transform part)
        {
            var lines = new List<string>();
            Walk(part, lines);
            return lines;
        }

        public static string Render()
        {
            var sb = new StringBuilder();
            foreach (var line in Lines()) sb.AppendLine("  " + line);
            return sb.ToString();
        }

        /// <summary>The root objects that hold a canvas (on themselves or a child of theirs); world
        /// objects out of the camera's view (assets waiting in the staging area) are not screen.</summary>
        private static IEnumerable<GameObject> Roots()
        {
            var roots = new List<GameObject>();
            foreach (var go in Object.FindObjectsOfType<GameObject>())
            {
                if (go.transform.parent != null) continue;
                if (go.GetComponent<Canvas>() != null) roots.Add(go);
                else foreach (Transform child in go.transform)
                    if (child.GetComponent<Canvas>() != null)
                    {
                        roots.Add(go);
                        break;
                    }
            }
            return roots;
        }

        private static void Walk(Transform t, List<string> lines)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && group.alpha <= 0f) return;
            var input = t.GetComponent<TMP_InputField>();
            if (input != null && input.enabled)
            {
                lines.Add("input " + t.name + ": " + input.text + (input.isFocused ? "_" : ""));
            }
            else
            {
                var button = t.GetComponent<Button>();
                if (button != null && button.enabled)
                    lines.Add("[" + t.name + "]" + (button.IsInteractable() ? "" : " (disabled)"));
                var slider = t.GetComponent<Slider>();
                if (slider != null && slider.enabled)
                    lines.Add("slider " + t.name + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
                foreach (var text in Texts(t))
                    lines.Add(t.name + ": " + text.Replace("\n", " / "));
            }
            var picture = Picture(t);
            if (picture != null) lines.Add(t.name + ": picture " + picture);
            var sound = t.GetComponent<AudioSource>();
            if (sound != null && sound.enabled && sound.isPlaying)
                lines.Add("sound " + t.name + ": " + sound.clip.name);
            foreach (Transform child in t)
                if (input == null || child != input.textComponent?.transform)
                    if (!Covered(child)) Walk(child, lines);
        }

        /// <summary>Whether a later active sibling that is opaque (see <see cref="Opaque"/>) hides it.</summary>
        private static bool Covered(Transform t)
        {
            var parent = t.parent;
            // A nested canvas is drawn in its own sorting order, over its siblings.
            if (parent == null || t.GetComponent<Canvas>() != null) return false;
            for (int i = parent.childCount - 1; i > t.GetSiblingIndex(); i--)
            {
                var sibling = parent.GetChild(i);
                if (sibling.gameObject.activeInHierarchy && sibling.GetComponent<Opaque>() != null) return true;
            }
            return false;
        }

        /// <summary>Whether the object is on screen: active, not faded out, not covered.</summary>
        public static bool IsShown(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if ((group != null && group.enabled && group.alpha <= 0f) || Covered(t)) return false;
            }
            return true;
        }

        /// <summary>Rich-text tags, which a text shows as its style, not as letters.</summary>
        private static readonly Regex RichTextTags = new Regex("</?(color|b|i|size)(=[^>]*)?>");

        /// <summary>A text as it reads on screen, without its rich-text tags.</summary>
        public static string Plain(string text)
        {
            return text == null ? null : RichTextTags.Replace(text, "");
        }

        /// <summary>The name of the image file an image or sprite shows (none for blank art).</summary>
        private static string Picture(Transform t)
        {
            var image = t.GetComponent<Image>();
            var sprite = image != null && image.enabled && image.color.a > 0f ? image.sprite : null;
            var spriteRenderer = t.GetComponent<SpriteRenderer>();
            if (sprite == null && spriteRenderer != null && spriteRenderer.enabled && spriteRenderer.color.a > 0f) sprite = spriteRenderer.sprite;
            var texture = sprite != null ? sprite.texture : null;
            return texture != null && texture.name != "" && texture.name != texture.GetType().Name ? texture.name : null;
        }

        private static IEnumerable<string> Texts(Transform t)
        {
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled && text.color.a > 0f && !string.IsNullOrEmpty(text.text)) yield return Plain(text.text);
            var tmp = t.GetComponent<TMP_Text>();
            if (tmp != null && tmp.enabled && tmp.color.a > 0f && !string.IsNullOrEmpty(tmp.text))
                yield return tmp.maxVisibleCharacters < tmp.text.Length ? tmp.text.Substring(0, tmp.maxVisibleCharacters) : tmp.text;
        }
    }

    /// <summary>
    /// Marks a panel whose background is opaque and fills its parent: the siblings before it
    /// (drawn under it) are hidden from the screen text.
    /// </summary>
    public class Opaque : MonoBehaviour
    {
    }
}
