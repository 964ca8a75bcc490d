/*
 * Property holders that each pair a Type and a Usage string with one value. The bool, float, int
 * and string variants hold a fixed value set at construction. The asset-reference and
 * localized-text variants hold delegates, so the asset ID and the text are produced only when a
 * caller invokes them. NullMessageProperty carries Type and Usage with no value.
 */
using System;

namespace ZALVITIX.Core.Messages
{
    /// <summary>
    /// GetAssetID yields the referenced asset's ID on demand; ReferencedAssetProperties is stored
    /// as given.
    /// </summary>
    public class AssetReferenceMessageProperty : BaseMessageProperty
    {
        public Func<string> GetAssetID { get; private set; }
        public ReferencedAssetProperty[] ReferencedAssetProperties { get; private set; }

        public AssetReferenceMessageProperty(string type, string usage, Func<string> getAssetID, ReferencedAssetProperty[] referencedAssetProperties) : base(type, usage)
        {
            GetAssetID = getAssetID;
            ReferencedAssetProperties = referencedAssetProperties;
        }
    }

    /// <summary>
    /// Holds only the two strings; every valued property here derives from it.
    /// </summary>
    public abstract class BaseMessageProperty : IMessageProperty
    {
        public string Type { get; private set; }
        public string Usage { get; private set; }

        protected BaseMessageProperty(string type, string usage)
        {
            Type = type;
            Usage = usage;
        }
    }

    public class BoolMessageProperty : BaseMessageProperty
    {
        public bool Value { get; private set; }

        public BoolMessageProperty(string type, string usage, bool value) : base(type, usage)
        {
            Value = value;
        }
    }

    public class FloatMessageProperty : BaseMessageProperty
    {
        public float Value { get; private set; }

        public FloatMessageProperty(string type, string usage, float value) : base(type, usage)
        {
            Value = value;
        }
    }

    public class IntMessageProperty : BaseMessageProperty
    {
        public int Value { get; private set; }

        public IntMessageProperty(string type, string usage, int value) : base(type, usage)
        {
            Value = value;
        }
    }

    /// <summary>
    /// The text is produced only when GetLocalizedText is invoked, not at construction.
    /// </summary>
    public class LocalizedTextMessageProperty : BaseMessageProperty
    {
        public Func<string> GetLocalizedText { get; private set; }

        public LocalizedTextMessageProperty(string type, string usage, Func<string> getLocalizedText) : base(type, usage)
        {
            GetLocalizedText = getLocalizedText;
        }
    }

    /// <summary>
    /// Implements IMessageProperty directly, so it is not a BaseMessageProperty, and checks for
    /// that base type will not match it.
    /// </summary>
    public class NullMessageProperty : IMessageProperty
    {
        public string Type { get; private set; }
        public string Usage { get; private set; }

        public NullMessageProperty(string type, string usage)
        {
            Type = type;
            Usage = usage;
        }
    }

    public class StringMessageProperty : BaseMessageProperty
    {
        public string Value { get; private set; }

        public StringMessageProperty(string type, string usage, string value) : base(type, usage)
        {
            Value = value;
        }
    }
}
