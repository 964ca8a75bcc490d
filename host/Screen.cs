using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the screen shows: the texts, buttons and input fields of active objects on a root
    /// canvas (a canvas group at alpha 0 hides what is below it; a text at alpha 0 is not shown, a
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

        private static IEnumerable<GameObject> Roots()
        {
            var roots = new List<GameObject>();
            foreach (var go in Object.FindObjectsOfType<GameObject>())
                if (go.transform.parent == null && go.GetComponent<Canvas>() != null) roots.Add(go);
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
                foreach (var text in Texts(t))
                    lines.Add(t.name + ": " + text.Replace("\n", " / "));
            }
            var picture = Picture(t);
            if (picture != null) lines.Add(t.name + ": picture " + picture);
            var sound = t.GetComponent<AudioSource>();
            if (sound != null && sound.enabled && sound.isPlaying)
                lines.Add("sound " + t.name + ": " + sound.clip.name);
            foreach (Transform child in t)
                if (input == null || child != input.textComponent?.transform) Walk(child, lines);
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
            if (text != null && text.enabled && text.color.a > 0f && !string.IsNullOrEmpty(text.text)) yield return text.text;
            var tmp = t.GetComponent<TMP_Text>();
            if (tmp != null && tmp.enabled && tmp.color.a > 0f && !string.IsNullOrEmpty(tmp.text))
                yield return tmp.maxVisibleCharacters < tmp.text.Length ? tmp.text.Substring(0, tmp.maxVisibleCharacters) : tmp.text;
        }
    }
}
