/*
 * Groups JSON key names by the kind of object they appear in, with MessageProperty kept outside
 * the Json group. The string values, not the constant names, are what appear in the JSON, so
 * renaming a value stops older files from matching.
 */
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// Names of the JSON keys that the episode readers look up; the writers use the same names
    /// literally.
    /// </summary>
    public static class Keys
    {
        public static class Json
        {
            public const string ID = "id";
            public const string Title = "title";
            public const string Type = "type";
            public const string Language = "language";
            public const string SettingsAssetID = "settingsAssetId";
            public const string AdventureMapKey = "adventureMap";

            /// <summary>
            /// Episode.Title holds the same text as Json.Title but is a separate constant, so
            /// changing one leaves the other as it is.
            /// </summary>
            public static class Episode
            {
                public const string Title = "title";
                public const string InitialNodeId = "initialNodeId";
            }

            public static class Marker
            {
                public const string Value = "value";
                public const string TitleID = "titleContentId";
                public const string DescriptionID = "descriptionContentId";
                public const string UnlockedAtNodeId = "unlockedAtNodeId";
                public const string MinValue = "minValue";
                public const string MaxValue = "maxValue";
            }

            public static class Feedback
            {
                public const string Value = "value";
                public const string TargetId = "targetId";
                public const string OperatorType = "operator";
                /// <summary>
                /// The constant name and its key text differ here; use the value as it stands.
                /// </summary>
                public const string FeedbackIds = "feedbackPelrimex";
            }

            public static class EpisodeMetadata
            {
                public const string Name = "name";
                /// <summary>
                /// The key is "formatVersion", not "version", although the constant is called
                /// Version.
                /// </summary>
                public const string Version = "formatVersion";
                public const string Path = "path";
                public const string Date = "date";
            }

            public static class AssetPackageMetadataJsonKeys
            {
                public const string ID = "id";
                public const string Type = "packageType";
                public const string Path = "path";
                public const string Timestamp = "timestamp";
            }
        }

        public static class MessageProperty
        {
            public const string Audio = "audio";
            public const string Pitch = "pitch";
            public const string Volume = "volume";
            /// <summary>
            /// This key is hyphenated, unlike the camelCase keys in the Json group.
            /// </summary>
            public const string FadeDuration = "fade-duration";
        }
    }
}
