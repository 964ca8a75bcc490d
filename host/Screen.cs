using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the screen shows: the texts, buttons and input fields of active UI objects (a canvas
    /// group at alpha 0 hides what is below it), then what the immediate-mode GUI drew.
    /// </summary>
    public static class ScreenText
    {
        public static List<string> Lines()
        {
            var lines = new List<string>();
            foreach (var root in Roots())
                Walk(root.transform, lines);
            foreach (var drawn in Engine.DrawGUI())
                if (!string.IsNullOrEmpty(drawn)) lines.Add("gui: " + drawn);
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
                if (go.transform.parent == null) roots.Add(go);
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
            foreach (Transform child in t)
                if (input == null || child != input.textComponent?.transform) Walk(child, lines);
        }

        /// <summary>Rich-text tags, which a text shows as its style, not as letters.</summary>
        private static readonly Regex RichTextTags = new Regex("</?(color|b|i|size)(=[^>]*)?>");

        private static IEnumerable<string> Texts(Transform t)
        {
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) yield return RichTextTags.Replace(text.text, "");
            var tmp = t.GetComponent<TMP_Text>();
            if (tmp != null && tmp.enabled && !string.IsNullOrEmpty(tmp.text)) yield return tmp.text;
        }
    }
}
