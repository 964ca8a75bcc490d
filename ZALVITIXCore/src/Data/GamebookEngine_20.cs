namespace ZALVITIX.Core.Data
{
    /// <summary>
    /// Affordability and prior purchase are asked separately, so a caller can tell an option the
    /// player cannot pay for from one already bought. Only the IOption is passed, and its IsPremium
    /// and PremiumTier describe the cost.
    /// </summary>
    public interface IPremiumOptionChecker
    {
        bool CanAffordOption(ZALVITIX.Core.Options.IOption option);
        bool HasAlreadyPurchased(ZALVITIX.Core.Options.IOption option);
    }
}
namespace ZALVITIX.Core.Data
{
    /// <summary>
    /// Availability is asked per PremiumTier, the same type that IOption.PremiumTier carries.
    /// </summary>
    public interface IPremiumTierChecker
    {
        bool IsTierAvailable(PremiumTier tier);
    }
}
namespace ZALVITIX.Core.Data
{
    /// <summary>
    /// Each event passes the loader itself first, so one handler subscribed to several loaders can
    /// tell which one fired.
    /// </summary>
    public interface IProgressItemLoader
    {
        event System.Action<IProgressItemLoader, LoadingStartedEventArgs> LoadingStarted;
        event System.Action<IProgressItemLoader, ItemLoadingEventArgs> ItemLoading;
        event System.Action<IProgressItemLoader, ItemLoadedEventArgs> ItemLoaded;
        event System.Action<IProgressItemLoader, LoadingFinishedEventArgs> LoadingFinished;
        bool IsAlwaysRequired { get; }
        float LoadingWeight { get; }
        float CurrentLoadingProgress { get; }
    }
}
namespace ZALVITIX.Core.Episodes
{
    public interface IEpisodeSettings
    {
        string PlayerCharacterID { get; }
    }
}

namespace ZALVITIX.Core.Episodes
{
    public interface IEpisodeSource
    {
        /// <summary>
        /// The deserializer is a property of the source, not a parameter of LoadEpisodeAsync. It is
        /// set once on the source before loading, not chosen per episode.
        /// </summary>
        ZALVITIX.Core.IO.IEpisodeJsonDeserializer JsonDeserializer { get; set; }
        /// <summary>
        /// Listing yields metadata only; loading a full episode is a separate LoadEpisodeAsync call
        /// with the episode ID. Handle failure with Catch or an onRejected callback on the returned
        /// promise.
        /// </summary>
        RSG.IPromise<System.Collections.Generic.IEnumerable<ZALVITIX.Core.Data.EpisodeMetadata>> ListAllAvailableEpisodesAsync();
        RSG.IPromise<IEpisode> LoadEpisodeAsync(string episodeID);
    }
}
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// The type strings for these kinds are in JsonTypes.AssetPackages, AssetComponents and
    /// AssetProperties.
    /// </summary>
    public interface IAssetDeserializerFactory
    {
        IJsonDeserializer<ZALVITIX.Core.Assets.IAssetPackage> CreateAssetPackageDeserializer();
        IJsonDeserializer<ZALVITIX.Core.Assets.IAssetRepresentation> CreateAssetRepresentationDeserializer();
        IJsonDeserializer<ZALVITIX.Core.Assets.IAssetProperty> GetAssetPropertyDeserializer();
    }
}
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// Every member is a delegate, so each lookup runs when a deserializer invokes it, not when the
    /// provider is built. A component, marker, feedback or condition referenced by string ID is
    /// resolved against whatever exists at that moment. GetCurrentNodeID answers for the node that
    /// is current at call time, not at construction.
    /// </summary>
    public interface IDeserializerDependenciesProvider
    {
        System.Func<string, ZALVITIX.Core.Components.IModuleComponent> GetComponent { get; }
        System.Func<string, IMarker> GetMarker { get; }
        System.Func<string, IFeedback> GetFeedback { get; }
        System.Func<string, ICondition> GetCondition { get; }
        System.Func<ZALVITIX.Core.Localization.ILocalizedTextSource> GetLocalizedTextSource { get; }
        /// <summary>
        /// This takes no arguments, so its answer depends on when it is called during
        /// deserialization.
        /// </summary>
        System.Func<string> GetCurrentNodeID { get; }
        System.Func<string, string> GetAssetIdForInstanceId { get; }
    }
}
namespace ZALVITIX.Core.IO
{
    public interface IEpisodeDeserializerFactory
    {
        /// <summary>
        /// Only the episode deserializer is built from a schema. The per-kind deserializers come
        /// from Get methods that take no schema.
        /// </summary>
        IEpisodeJsonDeserializer CreateEpisodeDeserializer(JsonSchema jsonSchema);
        IJsonDeserializer<ZALVITIX.Core.Components.IModuleComponent> GetComponentDeserializer();
        IJsonDeserializer<IMarker> GetMarkerDeserializer();
        IJsonDeserializer<IFeedback> GetFeedbackDeserializer();
        IJsonDeserializer<ICondition> GetConditionDeserializer();
        IJsonDeserializer<ZALVITIX.Core.Messages.IMessage> GetMessageDeserializer();
        IJsonDeserializer<ZALVITIX.Core.Messages.IMessageProperty> GetMessagePropertyDeserializer();
        IJsonDeserializer<ZALVITIX.Core.Options.IOption> GetOptionDeserializer();
    }
}
namespace ZALVITIX.Core.IO
{
    public interface IEpisodeJsonDeserializer
    {
        /// <summary>
        /// This takes an already parsed JToken, so text parsing and its errors come before this
        /// call. The caller supplies the callbacks and the localized text source for each episode.
        /// </summary>
        IEpisode CreateEpisode(JToken episodeJson, GamebookCallbacks callbacks, ZALVITIX.Core.Localization.ILocalizedTextSource localizedTextSource);
    }
}
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// Subscribers receive each new instance of T as the event argument.
    /// </summary>
    public interface IInstantiationNotifier<T>
    {
        event System.Action<T> OnInstantiation;
    }
}
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// A group is itself an IJsonDeserializer&lt;T&gt;, so one group can be registered under a key
    /// of another and lookups can nest. Keys are plain strings scoped to one group, so two groups
    /// can reuse the same key, for example a condition group and a feedback group both using
    /// "key-value".
    /// </summary>
    public interface IJsonDeserializerGroup<T> : IJsonDeserializer<T>
        where T : class
    {
        void SetDeserializer(string key, IJsonDeserializer<T> deserializer);
        IJsonDeserializer<T> GetDeserializer(string key);
    }
    /// <summary>
    /// Every deserializer registered in this group also takes TDependencies, so they must all agree
    /// on that type.
    /// </summary>
    public interface IJsonDeserializerGroup<T, TDependencies> : IJsonDeserializer<T, TDependencies>
        where T : class
    {
        void SetDeserializer(string key, IJsonDeserializer<T, TDependencies> deserializer);
        IJsonDeserializer<T, TDependencies> GetDeserializer(string key);
    }
    /// <summary>
    /// The class constraint keeps T a reference type, so null is a possible FromJson result as far
    /// as the type goes.
    /// </summary>
    public interface IJsonDeserializer<T>
        where T : class
    {
        T FromJson(JToken json);
    }
}
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// Dependencies are passed on each call rather than held by the deserializer, so one instance
    /// can read content that needs different lookups.
    /// </summary>
    public interface IJsonDeserializer<T, TDependencies>
        where T : class
    {
        T FromJson(JToken json, TDependencies dependencies);
    }
}
namespace ZALVITIX.Core.IO
{
    public interface IJsonSerializer
    {
        /// <summary>
        /// jsonWriter defaults to null, so a call that passes nothing gives the serializer no
        /// writer to hand nested values to.
        /// </summary>
        JToken ToJson(object instance, IJsonWriter jsonWriter = null);
    }
}
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// This holds one IJsonSerializer per System.Type.
    /// </summary>
    public interface IJsonWriter
    {
        JToken ToJson(object instance);
        void SetSerializer(IJsonSerializer serializer, System.Type type);
        IJsonSerializer GetSerializer(System.Type type);
    }
}
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// This takes no arguments, so each resolver instance stands for one URL, which it produces
    /// asynchronously.
    /// </summary>
    public interface IUrlResolver
    {
        RSG.IPromise<string> ResolveUrlAsync();
    }
}
namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// Type strings are only unique inside one nested class. Conditions and Feedback share eight
    /// strings such as "key-value" and "asset-marker". "image" appears under AssetPackages,
    /// Messages and Options, and "audio" under both AssetPackages and AssetComponents. Each kind
    /// therefore needs its own lookup, because a single table keyed only by these strings could not
    /// tell them apart.
    /// </summary>
    public static class JsonTypes
    {
        public static class AssetComponents
        {
            /// <summary>
            /// This differs from AssetPackages.Image, which is "image", so do not swap the two.
            /// </summary>
            public const string Image = "image-representation";
            public const string Audio = "audio";
        }
        public static class AssetPackages
        {
            public const string AssetBundle = "asset-bundle";
            public const string Image = "image";
            public const string Audio = "audio";
        }
        public static class AssetProperties
        {
            public const string TextInput = "text-input";
            public const string BoolInput = "bool-input";
            public const string ColorInput = "color-input";
        }
        public static class AudioTypes
        {
            public const string WAV = "wav";
            public const string MP3 = "mp3";
        }
        public static class Components
        {
            public const string Staging = "staging";
            public const string Time = "time";
            public const string Branching = "branching";
        }
        public static class Conditions
        {
            public const string KeyValue = "key-value";
            public const string KeyMarker = "key-marker";
            public const string AttributeValue = "attribute-value";
            public const string AttributeMarker = "attribute-marker";
            public const string AchievementValue = "achievement-value";
            public const string AchievementMarker = "achievement-marker";
            /// <summary>
            /// The asset-ID kinds use "asset-value" and "asset-marker", matching Feedback and the
            /// "asset" string of Markers.AssetId.
            /// </summary>
            public const string AssetIdValue = "asset-value";
            public const string AssetIdMarker = "asset-marker";
            public const string ConditionGroup = "condition-group";
        }
        public static class Feedback
        {
            public const string KeyValue = "key-value";
            public const string KeyMarker = "key-marker";
            public const string AttributeValue = "attribute-value";
            public const string AttributeMarker = "attribute-marker";
            public const string AchievementValue = "achievement-value";
            public const string AchievementMarker = "achievement-marker";
            public const string AssetIdValue = "asset-value";
            public const string AssetIdMarker = "asset-marker";
            public const string FeedbackGroup = "feedback-group";
        }
        public static class Markers
        {
            public const string Key = "key";
            public const string Attribute = "attribute";
            public const string Achievement = "achievement";
            public const string Text = "text";
            public const string AssetId = "asset";
        }
        public static class MessageProperties
        {
            public const string AssetReference = "asset-reference";
            public const string Bool = "bool";
            public const string Float = "float";
            public const string Int = "int";
            public const string LocalizedText = "localized-text";
            public const string String = "string";
        }
        public static class Messages
        {
            public const string Narrative = "narrative";
            public const string Dialogue = "dialogue";
            public const string Image = "image";
            public const string Notification = "notification";
            public const string Info = "info";
            public const string Tutorial = "tutorial";
            public const string SFX = "sfx";
            public const string MusicPlay = "music-play";
            public const string MusicStop = "music-stop";
            public const string AmbientPlay = "ambient-play";
            public const string AmbientStop = "ambient-stop";
            /// <summary>
            /// LocationTransition is written as "location" in JSON.
            /// </summary>
            public const string LocationTransition = "location";
            public const string Pause = "pause";
        }
        public static class Options
        {
            /// <summary>
            /// The constant is named Default, but its JSON string is "trigger".
            /// </summary>
            public const string Default = "trigger";
            public const string Text = "text";
            public const string Image = "image";
            public const string Timeout = "timeout";
        }
        public static class SaveState
        {
            public const string Episode = "episode-save-state";
        }
        public static class Triggers
        {
            public const string ModuleEnd = "module-end";
            public const string Message = "message";
        }
    }
}
namespace ZALVITIX.Core.Json
{
    /// <summary>
    /// Specifies the settings on a object.
    /// </summary>
    public enum ConstructorHandling
    {
        /// <summary>
        /// First attempt to use the public default constructor, then fall back to single paramatized constructor, then the non-public default constructor.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Json.NET will use a non-public default constructor before falling back to a paramatized constructor.
        /// </summary>
        AllowNonPublicDefaultConstructor = 1,
    }
    /// <summary>
    /// Specifies default value handling options for the <see cref="T:Newtonsoft.Json.JsonSerializer"/>.
    /// </summary>
    [System.FlagsAttribute]
    public enum DefaultValueHandling
    {
        /// <summary>
        /// Include members where the member value is the same as the member's default value when serializing objects.
        /// Included members are written to JSON. Has no effect when deserializing.
        /// </summary>
        Include = 0,
        /// <summary>
        /// Ignore members where the member value is the same as the member's default value when serializing objects
        /// so that is is not written to JSON.
        /// This option will ignore all default values (e.g. <c>null</c> for objects and nullable; <c>0</c> for integers,
        /// decimals and floating point numbers; and <c>false</c> for booleans). The default value ignored can be changed by
        /// <see cref="T:System.ComponentModel.DefaultValueAttribute"/> applied to the member.
        /// </summary>
        Ignore = 1,
        /// <summary>
        /// Members with a default value but no JSON will be set to their default value when deserializing.
        /// </summary>
        Populate = 2,
        /// <summary>
        /// Ignore members where the member value is the same as the member's default value when serializing objects
        /// and sets members to their default value when deserializing.
        /// </summary>
        IgnoreAndPopulate = 3,
    }
    /// <summary>
    /// Specifies formatting options for the <see cref="T:Newtonsoft.Json.JsonTextWriter"/>.
    /// </summary>
    public enum Formatting
    {
        /// <summary>
        /// No special formatting is applied. This is the default.
        /// </summary>
        None = 0,
        /// <summary>
        /// Causes child objects to be indented according to the <see cref="P:Newtonsoft.Json.JsonTextWriter.Indentation"/> and <see cref="P:Newtonsoft.Json.JsonTextWriter.IndentChar"/> settings.
        /// </summary>
        Indented = 1,
    }
    /// <summary>
    /// Provides an interface to enable a class to return line and position information.
    /// </summary>
    public interface IJsonLineInfo
    {
        /// <summary>
        /// Gets a value indicating whether the class can return line information.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if <see cref="P:Newtonsoft.Json.IJsonLineInfo.LineNumber"/> and <see cref="P:Newtonsoft.Json.IJsonLineInfo.LinePosition"/> can be provided; otherwise, <c>false</c>.
        /// </returns>
        bool HasLineInfo();
        /// <summary>
        /// Gets the current line number.
        /// </summary>
        /// <value>The current line number or 0 if no line information is available.</value>
        int LineNumber { get; }
        /// <summary>
        /// Gets the current line position.
        /// </summary>
        /// <value>The current line position or 0 if no line information is available.</value>
        int LinePosition { get; }
    }
    /// <summary>
    /// Specifies how object members are serialized.
    /// </summary>
    public enum MemberSerialization
    {
        /// <summary>
        /// All public members are serialized by default. Members can be excluded using <see cref="T:Newtonsoft.Json.JsonIgnoreAttribute"/> or <see cref="T:System.NonSerializedAttribute"/>.
        /// This is the default member serialization mode.
        /// </summary>
        OptOut = 0,
        /// <summary>
        /// Only members must be marked with <see cref="T:Newtonsoft.Json.JsonPropertyAttribute"/> are serialized.
        /// This member serialization mode can also be set by marking the class with <see cref="T:Newtonsoft.Json.JsonObjectAttribute"/>.
        /// </summary>
        OptIn = 1,
    }
    /// <summary>
    /// Specifies missing member handling options for the <see cref="T:Newtonsoft.Json.JsonSerializer"/>.
    /// </summary>
    public enum MissingMemberHandling
    {
        /// <summary>
        /// Ignore a missing member and do not attempt to deserialize it.
        /// </summary>
        Ignore = 0,
        /// <summary>
        /// Throw a <see cref="T:Newtonsoft.Json.JsonSerializationException"/> when a missing member is encountered during deserialization.
        /// </summary>
        Error = 1,
    }
    /// <summary>
    /// Specifies null value handling options for the <see cref="T:Newtonsoft.Json.JsonSerializer"/>.
    /// </summary>
    public enum NullValueHandling
    {
        /// <summary>
        /// Include null values when serializing and deserializing objects.
        /// </summary>
        Include = 0,
        /// <summary>
        /// Ignore null values when serializing and deserializing objects.
        /// </summary>
        Ignore = 1,
    }
    /// <summary>
    /// Specifies how object creation is handled by the <see cref="T:Newtonsoft.Json.JsonSerializer"/>.
    /// </summary>
    public enum ObjectCreationHandling
    {
        /// <summary>
        /// Reuse existing objects, create new objects when needed.
        /// </summary>
        Auto = 0,
        /// <summary>
        /// Only reuse existing objects.
        /// </summary>
        Reuse = 1,
        /// <summary>
        /// Always create new objects.
        /// </summary>
        Replace = 2,
    }
    /// <summary>
    /// Specifies reference handling options for the <see cref="T:Newtonsoft.Json.JsonSerializer"/>.
    /// Note that references cannot be preserved when a value is set via a non-default constructor such as types that implement <see cref="T:System.Runtime.Serialization.ISerializable"/>.
    /// </summary>
    [System.FlagsAttribute]
    public enum PreserveReferencesHandling
    {
        /// <summary>
        /// Do not preserve references when serializing types.
        /// </summary>
        None = 0,
        /// <summary>
        /// Preserve references when serializing into a JSON object structure.
        /// </summary>
        Objects = 1,
        /// <summary>
        /// Preserve references when serializing into a JSON array structure.
        /// </summary>
        Arrays = 2,
        /// <summary>
        /// Preserve references when serializing.
        /// </summary>
        All = 3,
    }
    /// <summary>
    /// Specifies reference loop handling options for the <see cref="T:Newtonsoft.Json.JsonSerializer"/>.
    /// </summary>
    public enum ReferenceLoopHandling
    {
        /// <summary>
        /// Throw a <see cref="T:Newtonsoft.Json.JsonSerializationException"/> when a loop is encountered.
        /// </summary>
        Error = 0,
        /// <summary>
        /// Ignore loop references and do not serialize.
        /// </summary>
        Ignore = 1,
        /// <summary>
        /// Serialize loop references.
        /// </summary>
        Serialize = 2,
    }
    /// <summary>
    /// Indicating whether a property is required.
    /// </summary>
    public enum Required
    {
        /// <summary>
        /// The property is not required. The default state.
        /// </summary>
        Default = 0,
        /// <summary>
        /// The property must be defined in JSON but can be a null value.
        /// </summary>
        AllowNull = 1,
        /// <summary>
        /// The property must be defined in JSON and cannot be a null value.
        /// </summary>
        Always = 2,
    }
    /// <summary>
    /// Specifies type name handling options for the <see cref="T:Newtonsoft.Json.JsonSerializer"/>.
    /// </summary>
    [System.FlagsAttribute]
    public enum TypeNameHandling
    {
        /// <summary>
        /// Do not include the .NET type name when serializing types.
        /// </summary>
        None = 0,
        /// <summary>
        /// Include the .NET type name when serializing into a JSON object structure.
        /// </summary>
        Objects = 1,
        /// <summary>
        /// Include the .NET type name when serializing into a JSON array structure.
        /// </summary>
        Arrays = 2,
        /// <summary>
        /// Include the .NET type name when the type of the object being serialized is not the same as its declared type.
        /// Note that this doesn't include the root serialized object by default. To include the root object's type name in JSON
        /// you must specify a root type object with <see cref="M:Newtonsoft.Json.JsonConvert.SerializeObject(System.Object,System.Type,Newtonsoft.Json.JsonSerializerSettings)"/> or <see cref="M:Newtonsoft.Json.JsonConvert.SerializeObject(System.Object,System.Type,Newtonsoft.Json.Formatting,Newtonsoft.Json.JsonSerializerSettings)"/>.
        /// </summary>
        Auto = 4,
        /// <summary>
        /// Always include the .NET type name when serializing.
        /// </summary>
        All = 3,
    }
}
namespace ZALVITIX.Core.Json.Converters
{
    /// <summary>
    /// Represents an XML declaration.
    /// </summary>
    internal interface IXmlDeclaration : IXmlNode
    {
        /// <summary>
        /// Gets the XML version of this declaration.
        /// </summary>
        /// <value>The value.</value>
        string Version { get; }
        /// <summary>
        /// Gets or sets the value of this declaration's encoding attribute.
        /// </summary>
        /// <value>The value.</value>
        string Encoding { get; set; }
        /// <summary>
        /// Gets or sets the value of this declaration's standalone attribute.
        /// </summary>
        /// <value>The value.</value>
        string Standalone { get; set; }
    }
}
namespace ZALVITIX.Core.Json.Converters
{
    /// <summary>
    /// Represents an XML element.
    /// </summary>
    internal interface IXmlElement : IXmlNode
    {
        /// <summary>
        /// Sets the attribute node.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        void SetAttributeNode(IXmlNode attribute);
        /// <summary>
        /// Returns the prefix of the given namespace uri.
        /// </summary>
        /// <param name="namespaceURI">The namespace uri.</param>
        /// <returns>The prefix of the given namespace uri.</returns>
        string GetPrefixOfNamespace(string namespaceURI);
    }
}
namespace ZALVITIX.Core.Json.Converters
{
    /// <summary>
    /// Specifies how a DateTime is written when serializing.
    /// </summary>
    public enum JsonDateTimeSerializationMode
    {
        /// <summary>
        /// Writes the DateTime using local time.
        /// </summary>
        Local = 0,
        /// <summary>
        /// Writes the DateTime using universal time.
        /// </summary>
        Utc = 1,
        /// <summary>
        /// Writes the DateTime using the Kind is set.
        /// </summary>
        Unspecified = 2,
        /// <summary>
        /// Writes out the DateTime using the string format "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFFFK".  
        /// Kind will persist through serialization if set.
        /// </summary>
        RoundtripKind = 3,
    }
}
namespace ZALVITIX.Core.Json.ObservableSupport
{
    public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
    /// <summary>
    /// Notifies listeners of dynamic changes, such as when items get added and removed or the whole list is refreshed.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
    /// <summary>
    /// Notifies clients that a property value is changing.
    /// </summary>
    public interface INotifyPropertyChanging
    {
        /// <summary>
        /// Occurs when a property value is changing.
        /// </summary>
        event PropertyChangingEventHandler PropertyChanging;
    }
}
namespace ZALVITIX.Core.Json.ObservableSupport
{
    public enum NotifyCollectionChangedAction
    {
        Add = 0,
        Remove = 1,
        Replace = 2,
        Move = 3,
        Reset = 4,
    }
    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
namespace ZALVITIX.Core.Json.Schema
{
    /// <summary>
    /// Specifies undefined schema Id handling options for the <see cref="T:Newtonsoft.Json.Schema.JsonSchemaReader"/>.
    /// </summary>
    public enum UndefinedSchemaIdHandling
    {
        /// <summary>
        /// Do not infer a schema Id.
        /// </summary>
        None = 0,
        /// <summary>
        /// Use the .NET type name as the schema Id.
        /// </summary>
        UseTypeName = 1,
        /// <summary>
        /// Use the assembly qualified .NET type name as the schema Id.
        /// </summary>
        UseAssemblyQualifiedName = 2,
    }
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
namespace ZALVITIX.Core.Json.Serialization
{
    public interface IContractResolver
    {
        /// <summary>
        /// Resolves the contract for a given type.
        /// </summary>
        /// <param name="type">The type to resolve a contract for.</param>
        /// <returns>The contract for a given type.</returns>
        JsonContract ResolveContract(System.Type type);
    }
}
namespace ZALVITIX.Core.Json.Serialization
{
    /// <summary>
    /// Allows users to specify a metadata type for another type.
    /// </summary>
    internal interface IMetadataTypeAttribute
    {
        /// <summary>
        /// Gets the metadata class type.
        /// </summary>
        /// <value>The metadata class type.</value>
        System.Type MetadataClassType { get; }
    }
}
namespace ZALVITIX.Core.Json.Serialization
{
    /// <summary>
    /// Provides methods to get and set values.
    /// </summary>
    public interface IValueProvider
    {
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="target">The target to set the value on.</param>
        /// <param name="value">The value to set on the target.</param>
        void SetValue(object target, object value);
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="target">The target to get the value from.</param>
        /// <returns>The value.</returns>
        object GetValue(object target);
    }
    /// <summary>
    /// Arguments arrive as an object array, so value types are boxed and each element has to be
    /// cast back.
    /// </summary>
    public delegate object ObjectConstructor<T>(params object[] args);
}
namespace ZALVITIX.Core.Json.Utilities
{
    internal delegate T Creator<T>();
    public delegate object D1();
    /// <summary>
    /// Represents a collection that wraps IList.
    /// </summary>
    internal interface IWrappedCollection : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// UnderlyingCollection, UnderlyingDictionary and UnderlyingList are typed object, so
        /// callers cast them before use.
        /// </summary>
        object UnderlyingCollection { get; }
    }
    /// <summary>
    /// Represents a dictionary that wraps IDictionary.
    /// </summary>
    internal interface IWrappedDictionary : System.Collections.IDictionary, System.Collections.ICollection, System.Collections.IEnumerable
    {
        object UnderlyingDictionary { get; }
    }
    /// <summary>
    /// Represents a collection that wraps <see cref="T:System.Collections.IList" />.
    /// </summary>
    internal interface IWrappedList : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
        object UnderlyingList { get; }
    }
    internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);
}
namespace ZALVITIX.Core.Localization
{
    /// <summary>
    /// Interface for Language Definitions. Implement custom definitions for your game.
    /// </summary>
    public interface ILanguageData
    {
        /// <summary>
        /// Unique Identifier of the Language Definition
        /// </summary>
        string ID { get; }
        /// <summary>
        /// Language Name to be Displayed
        /// </summary>
        string DisplayName { get; }
        /// <summary>
        /// The name of the System.Globalization.CultureInfo Name for this Language
        /// </summary>
        string SystemName { get; }
    }
}
namespace ZALVITIX.Core.Localization
{
    /// <summary>
    /// LanguageChangedEvent carries no arguments, so handlers read SelectedLanguage to learn which
    /// language is now in use.
    /// </summary>
    public interface ILanguageSettingsController
    {
        /// <summary>
        /// Triggered when Language Has Changed
        /// </summary>
        event System.Action LanguageChangedEvent;
        /// <summary>
        /// Current Loaded Language Data
        /// </summary>
        ILanguageData SelectedLanguage { get; }
        /// <summary>
        /// List of supported Language Display names on this game. Useful for settings UI
        /// </summary>
        string[] LanguageDisplayNames { get; }
        /// <summary>
        /// Choose a language from its ID
        /// </summary>
        /// <param name="languageID">Language ID you wish to change. Make sure language ID is in the supported list.</param>
        void RequestChangeLanguage(string languageID);
        /// <summary>
        /// Choose a language from index number
        /// </summary>
        /// <param name="languageIndex">Language Index in this Language Controller supported list</param>
        void RequestChangeLanguage(int languageIndex);
        /// <summary>
        /// Adds a support language in this controller.
        /// </summary>
        /// <param name="languageID">ID of the language in Available Languages registry manager</param>
        void AddSupportedLanguage(string languageID);
        /// <summary>
        /// Determines if given language ID is supported in this controller
        /// </summary>
        /// <param name="languageID">Targeted Language ID</param>
        /// <returns>True f given language ID is supported in this controller</returns>
        bool IsLanguageSupported(string languageID);
    }
}
namespace ZALVITIX.Core.Localization
{
    public interface ILocalizedTextSource
    {
        string GetLocalizedText(string contentID);
    }
}
namespace ZALVITIX.Core.Messages
{
    /// <summary>
    /// Represents information about the actions that can be played out by the game for a single frame.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// The action identifier. Can be a unique reference of use an instance ID.
        /// </summary>
        string ID { get; }
        /// <summary>
        /// The trigger to notify when a message is complete.
        /// </summary>
        ZALVITIX.Core.Components.ITrigger Trigger { get; }
        /// <summary>
        /// The duration the message should wait before playing the next action (must be a positive value).
        /// </summary>
        float Duration { get; }
        /// <summary>
        /// Determines if the message is blocking or not
        /// </summary>
        bool IsBlockingMessage { get; }
        /// <summary>
        /// Indicates whether the game should play the action or not. Must notify the trigger if it doesn't become available in the future.
        /// </summary>
        bool IsAvailable { get; }
        /// <returns>a Promise that gets resolved when the message is initialized, otherwise rejected.</returns>
        RSG.IPromise InitializeAsync(ZALVITIX.Core.Assets.IAssetInstanceSource assetInstanceSource);
    }
}
namespace ZALVITIX.Core.Messages
{
    /// <summary>
    /// Data structure for message-getting key value escaping
    /// </summary>
    public interface IMessageProperty
    {
        /// <summary>
        /// Message Property Type
        /// </summary>
        string Type { get; }
        /// <summary>
        /// Message Property Usage for specific values targeting
        /// </summary>
        string Usage { get; }
    }
}
namespace ZALVITIX.Core.Messages
{
    /// <summary>
    /// Defines the different type of audio manging functions
    /// </summary>
    public enum MessageAudioType
    {
        /// <summary>
        /// Ambient audio need to be managed as shared by multiple Nodes
        /// </summary>
        Ambient = 0,
        /// <summary>
        /// Musical audio need to be managed as shared by multiple Nodes
        /// </summary>
        Music = 1,
        /// <summary>
        /// Sound Effects audio be managed as shared by multiple Nodes
        /// </summary>
        SFX = 2,
    }
}
namespace ZALVITIX.Core.Messages
{
    /// <summary>
    /// Holds data for message property built in assets
    /// </summary>
    public struct ReferencedAssetProperty
    {
        /// <summary>
        /// ID of the asset
        /// </summary>
        public string ID;
        /// <summary>
        /// Type of the Asset property
        /// </summary>
        public string Type;
    }
}
namespace ZALVITIX.Core.Modules
{
    /// <summary>
    /// Every lifecycle call returns a promise of IModuleState. The caller learns which state the
    /// module reached once the asynchronous work ends, not only the state it asked for.
    /// ModuleStateType notes which state each call is expected to lead to.
    /// </summary>
    public interface IModule : IIDIdentified<string>, IDeferredDependencyResolver
    {
        /// <summary>
        /// Informs when an update is requested.
        /// </summary>
        event System.Action<IModule> OnRequestUpdateEnd;
        /// <summary>
        /// Informs when an update is requested..
        /// </summary>
        event System.Action<IModule> OnRequestUpdateStart;
        string Title { get; }
        ModuleStateType StateType { get; }
        IBaseContainer<ZALVITIX.Core.Components.ITrigger> Triggers { get; }
        IBaseContainer<ZALVITIX.Core.Components.IModuleComponent> Components { get; }
        void Update();
        RSG.IPromise<IModuleState> Pause();
        RSG.IPromise<IModuleState> Play();
        RSG.IPromise<IModuleState> Reset();
        RSG.IPromise<IModuleState> End();
        RSG.IPromise<IModuleState> Initialize();
        RSG.IPromise<IModuleState> Uninitialize();
        bool Equals(object obj);
        int GetHashCode();
    }
}
namespace ZALVITIX.Core.Modules
{
    public interface IModuleState : ZALVITIX.Core.Utils.IState, ZALVITIX.Core.Utils.IStateInformation
    {
        ModuleStateType Type { get; }
    }
}
namespace ZALVITIX.Core.Modules
{
    /// <summary>
    /// Defines an episode source that needs dependency injection after the creation.
    /// </summary>
    public interface IMutableEpisodeSource
    {
        void SetEpisode(IEpisode episode);
    }
}
namespace ZALVITIX.Core.Modules
{
    /// <summary>
    /// Predefines specific states that a module can be in.
    /// These are suggested states for the modules, but can be changed if needed.
    /// </summary>
    public enum ModuleStateType
    {
        /// <summary>
        /// Must correspond to "Uninitialize(), Initialize(), Paused() and Reset()" methods.
        /// </summary>
        Uninitialized = 0,
        /// <summary>
        /// Must correspond to the initializing state of the state machine.
        /// </summary>
        Initializing = 1,
        /// <summary>
        /// Must correspond to the Initialized state of the state machine.
        /// </summary>
        Initialized = 2,
        /// <summary>
        /// Must correspond to the uninitializing state of the state machine.
        /// </summary>
        Uninitializing = 3,
        /// <summary>
        /// Must correspond to "Play()" method.
        /// </summary>
        Ready = 4,
        /// <summary>
        /// Must correspond to "Play()" method.
        /// </summary>
        Playing = 5,
        /// <summary>
        /// Must correspond to "Pause()" method.
        /// </summary>
        Paused = 6,
        /// <summary>
        /// Must correspond to "End()" method.
        /// </summary>
        Finished = 7,
    }
}
namespace ZALVITIX.Core.Nodes
{
    public interface INode : IIDIdentified<string>, IDeferredDependencyResolver
    {
        /// <summary>
        /// Informs when a transition is requested.
        /// </summary>
        event System.Action<ITransition> OnRequestTransition;
        string Label { get; }
        ZALVITIX.Core.Modules.IModule Module { get; }
        bool IsEnd { get; }
        bool IsDeadEnd { get; }
        System.Collections.Generic.List<ITransition> Transitions { get; }
        ITransition GetTransition(string transitionID);
        void AddTransition(ITransition transition);
        void AddTransitionRange(System.Collections.Generic.IEnumerable<ITransition> transitions);
    }
}
namespace ZALVITIX.Core.Nodes
{
    public interface INodeGraph : IPlayable, IPauseable, IResettable
    {
        event System.Action<INodeGraph> OnNodeGraphEnd;
        event System.Action<INodeGraph> OnNodeGraphStart;
        event System.Action<INodeGraph> OnNodeGraphResume;
        bool IsPlaying { get; }
        INode CurrentNode { get; }
        bool TrySetCurrentNode(string nodeID);
        void SetResumeFromNode(string nodeID);
        void AddNode(INode node);
        void AddNodeRange(System.Collections.Generic.IEnumerable<INode> nodes);
        INode GetNode(string nodeID);
        /// <summary>
        /// This returns an IEnumerator, so it is meant to run as a coroutine, for example through
        /// StartCoroutineDelegate. If it is written as an iterator, nothing in its body runs until
        /// it is enumerated. Calling it and dropping the result would then leave the transition
        /// undone.
        /// </summary>
        System.Collections.IEnumerator HandleTransitionEvent(string transitionID);
        System.Collections.IEnumerator HandleTransitionEvent(ITransition transition);
    }
}
namespace ZALVITIX.Core.Nodes
{
    public interface ITransitionStrategy
    {
        /// <summary>
        /// The new node is handed back through onSwitchNodes instead of being returned. The
        /// strategy therefore chooses the point inside its coroutine where the switch happens, so
        /// work before and after the switch can be sequenced around it. The same coroutine rule as
        /// HandleTransitionEvent applies.
        /// </summary>
        System.Collections.IEnumerator ExecuteTransitionAsync(ITransition transition, System.Action<INode> onSwitchNodes);
    }
}
namespace ZALVITIX.Core.Options
{
    /// <summary>
    /// Like IMessage.InitializeAsync, this takes an IAssetInstanceSource and reports completion or
    /// failure through the returned promise.
    /// </summary>
    public interface IImageOption : IOption
    {
        UnityEngine.Sprite Image { get; }
        string ConfirmText { get; }
        RSG.IPromise InitializeAsync(ZALVITIX.Core.Assets.IAssetInstanceSource assetInstanceSource);
    }
}
namespace ZALVITIX.Core.Options
{
    /// <summary>
    /// Interface for all options.
    /// </summary>
    public interface IOption
    {
        string ID { get; }
        bool IsAvailable { get; }
        ZALVITIX.Core.Components.ITrigger Trigger { get; }
        /// <summary>
        /// Determines if this option requires Credits to be used.
        /// </summary>
        bool IsPremium { get; }
        /// <summary>
        /// Determines which premium tier this option uses.
        /// </summary>
        ZALVITIX.Core.Data.PremiumTier PremiumTier { get; }
    }
}
namespace ZALVITIX.Core.Options
{
    public interface ITextOption : IOption
    {
        string Text { get; }
        string FollowUpText { get; }
    }
}
namespace ZALVITIX.Core.SaveState
{
    /// <summary>
    /// Implement this interface to set up an entry point for your func instance to restore its load state from.
    /// This pattern isn't strictly required as all SaveStateItems implement this interface privately.
    /// </summary>
    public interface ILoadable
    {
        void RestoreFromSaveState(ISaveStateItem saveState);
    }
}
namespace ZALVITIX.Core.SaveState
{
    /// <summary>
    /// Defines a the saved state of an entity - allowing them to be restored.
    /// </summary>
    public interface ISaveStateItem
    {
        /// <summary>
        /// This ties a saved item to the entity it was taken from, by ID.
        /// </summary>
        string SavedEntityID { get; }
    }
}
namespace ZALVITIX.Core.SaveState
{
    /// <summary>
    /// Defines properties of a nested level of data that comprises most of the game.
    /// </summary>
    public interface ISaveable
    {
        /// <summary>
        /// This returns the same ISaveStateItem type that ILoadable.RestoreFromSaveState accepts,
        /// so a saved item can be fed back to restore the entity.
        /// </summary>
        ISaveStateItem GetSaveState();
    }
}
namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Allows states that extend this interface to be accepted as parameters 
    /// where multiple related states are handled together.
    /// </summary>
    public interface IState : IStateInformation
    {
        StateTransition GetTransition(IStateEvent currentEvent);
        /// <summary>
        /// HandleEvent returns the next state synchronously, while HandleEventAsync delivers it
        /// through a promise. Use HasTransitionFor to check whether an event is handled at all.
        /// </summary>
        IState HandleEvent(IStateEvent currentEvent);
        RSG.IPromise<IState> HandleEventAsync(IStateEvent currentEvent);
        bool HasTransitionFor(IStateEvent currentEvent);
        /// <summary>
        /// Enter and Exit receive the event that caused the change and the state on the other side
        /// of it. A state can therefore act differently depending on where it came from or where it
        /// is going.
        /// </summary>
        void Enter(IStateEvent currentEvent, IState previousState);
        void Exit(IStateEvent currentEvent, IState nextState);
        void Update();
        /// <summary>
        /// Defines a tupple transition between a state and an event to what the next State should be from it, using a StateTransition delegate.
        /// </summary>
        /// <param name="currentEvent">Event that's attached to the transition</param>
        /// <param name="transition">State transition delegate of the transition.</param>
        /// <returns>The current state, used for chain transition definitions</returns>
        IState When(IStateEvent currentEvent, StateTransition transition);
        /// <summary>
        /// Defines a tupple transition between a state and an event to what the next State should be from it.
        /// </summary>
        /// <param name="currentEvent">Event that's attached to the transition</param>
        /// <param name="stateToGoTo">State transition delegate of the transition.</param>
        /// <returns>The current state, used for chain transition definitions</returns>
        IState When(IStateEvent currentEvent, IState stateToGoTo);
    }
}
namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Identifies an event that can cause a state to transition.
    /// </summary>
    public interface IStateEvent
    {
        string Name { get; }
    }
}
namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Keep track of state transition information, including events and notification of the state transitions.
    /// </summary>
    public interface IStateInformation
    {
        string Name { get; }
        event System.Action<IStateInformation> OnEnter;
        event System.Action<IStateInformation> OnExit;
    }
}
namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Describes the result of a transition, allowing you to chain a done and a catch statement in much smarter ways.
    /// </summary>
    public interface ITransitionPromise
    {
        void Done(System.Action doneCallback);
    }
    /// <summary>
    /// Holds all of the possible states a coroutine can be in. A coroutine can be in more
    /// than one state at one time, for example canceling.
    /// </summary>
    public enum ProcessState
    {
        /// <summary>
        /// Indicates that the process is doing it's thing or waiting on something to do
        /// it's thing. In other words, if a process is Pending, it's neither Finished nor
        /// terminating.
        /// </summary>
        Pending = 0,
        /// <summary>
        /// The coroutine is in a user-defined cancelable state. The process can set itself to be
        /// cancelable with the process.BecomeCancelable() method.
        /// </summary>
        Cancelable = 1,
        /// <summary>
        /// Indicates that the process has indeed stopped whatever it was doing and has gone to the
        /// grave. This is one of only two states that can mark a coroutine as safe to garbage
        /// collect, the other being Canceled.
        /// </summary>
        Finished = 2,
        /// <summary>
        /// A coroutine that's got cancel state has been Canceled. This could be the result of an
        /// explicit process.Cancel(), a Manager.RemoveProcess(), or a surrogate parent killed
        /// through Manager methods.
        /// </summary>
        Canceling = 3,
        /// <summary>
        /// Indicates that the process has entered TerminatingState, but has not been confirmed yet.
        /// This means that the process's OnTerminating has been called after it called
        /// process.BecomeCancellable() or surrogate.BecomeCancellable().
        /// </summary>
        Canceled = 4,
    }
    /// <summary>
    /// This matches the signature of MonoBehaviour.StartCoroutine(IEnumerator), so code that is not
    /// a MonoBehaviour can be handed a component's StartCoroutine and run coroutines through it.
    /// Coroutines started this way stop when that component is destroyed or its GameObject is
    /// deactivated.
    /// </summary>
    public delegate UnityEngine.Coroutine StartCoroutineDelegate(System.Collections.IEnumerator coroutine);
    /// <summary>
    /// The next state is chosen at event time from the current state and the event. When(event,
    /// IState) instead fixes the target when the transition is defined.
    /// </summary>
    public delegate IState StateTransition(IState currentState, IStateEvent currentEvent);
}
namespace RSG
{
    /// <summary>
    /// Represents a promise that can be pending, rejected, or resolved
    /// This interface provides the complete pending promise contract
    /// </summary>
    public interface IPendingPromise : IRejectable
    {
        /// <summary>
        /// A unique ID, useful for debugging
        /// </summary>
        int Id { get; }
        /// <summary>
        /// Will resolve the promise
        /// </summary>
        void Resolve();
        /// <summary>
        /// Will be called when progress updates
        /// </summary>
        /// <param name="progress">A value between 0-1</param>
        void ReportProgress(float progress);
    }
}
namespace RSG
{
    /// <summary>
    /// Debugging information about a promise
    /// </summary>
    public interface IPromiseInfo
    {
        /// <summary>
        /// A unique ID, useful for debugging
        /// </summary>
        int Id { get; }
        /// <summary>
        /// An optional name
        /// </summary>
        string Name { get; }
    }
}
namespace RSG
{
    /// <summary>
    /// Generic interface for PromiseTimer
    /// </summary>
    public interface IPromiseTimer
    {
        /// <summary>
        /// Returns a promise that will be resolved after the amount of time has elapsed
        /// </summary>
        IPromise WaitFor(float seconds);
        /// <summary>
        /// Returns a promise that will be resolved when the predicat returns true
        /// </summary>
        IPromise WaitUntil(System.Func<TimeData, bool> predicate);
        /// <summary>
        /// Returns a promise that will be resolved when the predicat returns false
        /// </summary>
        IPromise WaitWhile(System.Func<TimeData, bool> predicate);
        /// <summary>
        /// Advances the timer; should be called regularly from a central monobehaviour
        /// </summary>
        void Update(float deltaTime);
        /// <summary>
        /// Cancels a promise created by this PromiseTimer. 
        /// Returns false if the promise is not found or running.
        /// </summary>
        bool Cancel(IPromise promise);
    }
}
namespace RSG
{
    /// <summary>
    /// A promise that eventually resolves with a value or is rejected with an exception.
    /// </summary>
    /// <typeparam name="PromisedT">The type of value that this promise will eventually resolve with</typeparam>
    public interface IPromise<PromisedT>
    {
        /// <summary>
        /// Debug ID of this promise
        /// </summary>
        int Id { get; }
        /// <summary>
        /// WithName sets a debugging name and returns the same promise, so it can sit inline in a
        /// chain without changing the result.
        /// </summary>
        IPromise<PromisedT> WithName(string name);
        /// <summary>
        /// Done ends a chain and returns nothing, so no further links can attach. Without
        /// onRejected, a rejection reaching Done is reported through RSG's
        /// Promise.UnhandledException event instead of being thrown to the caller.
        /// </summary>
        void Done(System.Action<PromisedT> onResolved, System.Action<System.Exception> onRejected);
        void Done(System.Action<PromisedT> onResolved);
        void Done();
        /// <summary>
        /// This Catch returns a non-generic IPromise, so later links lose the resolved value. The
        /// next overload keeps the chain typed by turning the exception into a substitute value.
        /// </summary>
        IPromise Catch(System.Action<System.Exception> onRejected);
        IPromise<PromisedT> Catch(System.Func<System.Exception, PromisedT> onRejected);
        IPromise<ConvertedT> Then<ConvertedT>(System.Func<PromisedT, IPromise<ConvertedT>> onResolved);
        IPromise Then(System.Func<PromisedT, IPromise> onResolved);
        /// <summary>
        /// Then with an Action also drops the value. To carry a result on, use the
        /// Then&lt;ConvertedT&gt;(Func&lt;PromisedT, ConvertedT&gt;) transform.
        /// </summary>
        IPromise Then(System.Action<PromisedT> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(System.Func<PromisedT, IPromise<ConvertedT>> onResolved, System.Func<System.Exception, IPromise<ConvertedT>> onRejected);
        IPromise Then(System.Func<PromisedT, IPromise> onResolved, System.Action<System.Exception> onRejected);
        IPromise Then(System.Action<PromisedT> onResolved, System.Action<System.Exception> onRejected);
        IPromise<ConvertedT> Then<ConvertedT>(System.Func<PromisedT, IPromise<ConvertedT>> onResolved, System.Func<System.Exception, IPromise<ConvertedT>> onRejected, System.Action<float> onProgress);
        IPromise Then(System.Func<PromisedT, IPromise> onResolved, System.Action<System.Exception> onRejected, System.Action<float> onProgress);
        IPromise Then(System.Action<PromisedT> onResolved, System.Action<System.Exception> onRejected, System.Action<float> onProgress);
        IPromise<ConvertedT> Then<ConvertedT>(System.Func<PromisedT, ConvertedT> transform);
        /// <summary>
        /// ThenAll resolves once every promise from chain resolves, with results in the same order,
        /// and rejects as soon as any one of them rejects. An empty sequence resolves at once with
        /// an empty result.
        /// </summary>
        IPromise<System.Collections.Generic.IEnumerable<ConvertedT>> ThenAll<ConvertedT>(System.Func<PromisedT, System.Collections.Generic.IEnumerable<IPromise<ConvertedT>>> chain);
        IPromise ThenAll(System.Func<PromisedT, System.Collections.Generic.IEnumerable<IPromise>> chain);
        /// <summary>
        /// ThenRace settles with whichever promise resolves or rejects first. RSG rejects an empty
        /// sequence, because a race needs at least one promise.
        /// </summary>
        IPromise<ConvertedT> ThenRace<ConvertedT>(System.Func<PromisedT, System.Collections.Generic.IEnumerable<IPromise<ConvertedT>>> chain);
        IPromise ThenRace(System.Func<PromisedT, System.Collections.Generic.IEnumerable<IPromise>> chain);
        /// <summary>
        /// onComplete runs whether this promise resolves or rejects. The returned promise keeps the
        /// PromisedT type.
        /// </summary>
        IPromise<PromisedT> Finally(System.Action onComplete);
        /// <summary>
        /// ContinueWith runs after either outcome and ignores both the value and any exception, so
        /// a rejection here does not stop the next step.
        /// </summary>
        IPromise ContinueWith(System.Func<IPromise> onResolved);
        IPromise<ConvertedT> ContinueWith<ConvertedT>(System.Func<IPromise<ConvertedT>> onComplete);
        IPromise<PromisedT> Progress(System.Action<float> onProgress);
    }
}
namespace RSG
{
    /// <summary>
    /// Something that can be rejected with an exception
    /// </summary>
    public interface IRejectable
    {
        void Reject(System.Exception ex);
    }
}
namespace RSG
{
    /// <summary>
    /// This pairs a progress callback with the promise to reject if that callback throws. A failing
    /// handler then becomes a rejection further down the chain instead of escaping into the code
    /// that reported progress.
    /// </summary>
    public struct ProgressHandler
    {
        public System.Action<float> callback;
        public IRejectable rejectable;
    }
}
namespace RSG
{
    /// <summary>
    /// Represents the current state of the promise.
    /// </summary>
    public enum PromiseState
    {
        /// <summary>
        /// The promise is in the process of being rejected or resolved. This state is transitory.
        /// </summary>
        Pending = 0,
        /// <summary>
        /// The promise has been rejected. This state is terminal.
        /// </summary>
        Rejected = 1,
        /// <summary>
        /// The promise has been resolved. This state is terminal.
        /// </summary>
        Resolved = 2,
    }
}
namespace RSG
{
    /// <summary>
    /// This pairs a rejection callback with the promise to reject when the callback runs or throws,
    /// so the failure keeps moving down the chain.
    /// </summary>
    public struct RejectHandler
    {
        public System.Action<System.Exception> callback;
        public IRejectable rejectable;
    }
}
namespace RSG
{
    /// <summary>
    /// This is passed to WaitUntil and WaitWhile predicates. elapsedTime and elapsedUpdates count
    /// from when the wait was created, and deltaTime is the value given to the latest Update.
    /// Example: with Update(0.016) every frame, WaitFor(0.05) is still pending after three updates
    /// (elapsedTime 0.048). It resolves on the fourth update, when elapsedTime is 0.064 and
    /// elapsedUpdates is 4.
    /// </summary>
    public struct TimeData
    {
        public float elapsedTime;
        public float deltaTime;
        public int elapsedUpdates;
    }
}
