using System;
using System.Text.RegularExpressions;
using ZALVITIX.Core.UI;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Turns the gamebook's text markup into what the TextMeshPro texts show.
    /// </summary>
    public static class TextUtils
    {
        private static readonly Regex MarkerPlaceholder = new Regex(@"\{([^{}]+)\}");
        private static readonly Regex StyleTag = new Regex(@"\[(\w+)\](.*?)\[/\1\]", RegexOptions.Singleline);

        /// <summary>
        /// Replaces each "{markerId}" with the value of that text marker (for example a name the
        /// player typed). Placeholders of other or unknown markers stay as they are.
        /// </summary>
        public static string InjectMarkerInputValues(string text, Func<string, IMarker> getMarker)
        {
            if (string.IsNullOrEmpty(text) || getMarker == null)
                return text;

            return MarkerPlaceholder.Replace(text, match =>
            {
                var marker = getMarker(match.Groups[1].Value) as IMarker<string>;
                return marker != null && marker.Value != null ? marker.Value : match.Value;
            });
        }

        /// <summary>
        /// Turns "[Style]text[/Style]" into the TextMeshPro style tag "&lt;style=Style&gt;text&lt;/style&gt;".
        /// </summary>
        public static string ConvertGamebookTextStyles(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return StyleTag.Replace(text, match => TextmeshProUtils.EncloseStringWithTMPStyle(match.Groups[2].Value, match.Groups[1].Value));
        }
    }
}
