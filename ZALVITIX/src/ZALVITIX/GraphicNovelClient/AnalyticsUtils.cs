/*
 * Normalizes analytics tag parts and fires tracking events on EventBus.Tracking. MergeTags cleans
 * each part and joins the parts with colons. The Fire helpers differ only in how they skip
 * repeats: FireUniqueUsingCache uses an in-memory set owned by the caller, and FireUnique uses a
 * PlayerPrefs key named after the tag, which persists across sessions.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZALVITIX.Core.Client;
using ZALVITIX.GraphicNovel.BookStore;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient
{
    public static class AnalyticsUtils
    {
        private static readonly Regex Replacements = new Regex("[^a-zA-Z0-9:_-]");

        public static string MergeTags(params string[] tags)
        {
            var builder = new System.Text.StringBuilder();
            foreach (var tag in tags)
            {
                builder.Append(CleanTag(tag)).Append(":");
            }
            // Drops the trailing colon. At least one tag is required, because with an empty
            // builder this Remove would start at index -1.
            builder.Remove(builder.Length - 1, 1);
            return builder.ToString();
        }

        public static string GetTag(Chapter chapter)
        {
            return "" + chapter.Book.Story + "-" + chapter.Book.Number + ":" + chapter.Number;
        }

        public static string CleanTag(string original)
        {
            if (string.IsNullOrEmpty(original))
            {
                return "none";
            }
            // Umlauts become two lowercase letters, then spaces become hyphens, and anything other
            // than letters, digits, colon, underscore and hyphen is dropped: "Über Uns" becomes
            // "ueber-Uns".
            original = Regex.Replace(original, "ü|Ü", "ue");
            original = Regex.Replace(original, "ä|Ä", "ae");
            original = Regex.Replace(original, "ö|Ö", "oe");
            original = Regex.Replace(original, " ", "-");
            original = Replacements.Replace(original, string.Empty);
            return original.Substring(0, Mathf.Min(original.Length, 32));
        }

        public static void FireUniqueUsingCache(StoreTrackingEvents.BaseEvent ev, HashSet<string> cache)
        {
            if (!cache.Contains(ev.Tag))
            {
                cache.Add(ev.Tag);
                Fire(ev);
            }
        }

        public static void FireUnique(StoreTrackingEvents.BaseEvent ev)
        {
            // Only the presence of the key matters; the stored 0 is just a marker.
            if (!PlayerPrefs.HasKey(ev.Tag))
            {
                PlayerPrefs.SetInt(ev.Tag, 0);
                Fire(ev);
            }
        }

        public static void Fire(StoreTrackingEvents.BaseEvent ev)
        {
            EventBus.Tracking.Fire(ev);
        }
    }
}
