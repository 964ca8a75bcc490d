using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// A base Asset deserializer factory class that contains properties and methods to create
    /// and retrieve all sorts of Asset-related JSON deserializer
    /// </summary>
    public abstract class BaseAssetDeserializerFactory : IAssetDeserializerFactory
    {
        /// <summary>
        /// The deserializer dependencies provider.
        /// <para>This provides all the necessary dependencies to create deserializers.</para>
        /// </summary>
        protected readonly IDeserializerDependenciesProvider _dependenciesProvider;
        /// <summary>
        /// The asset package repository.
        /// <para>This contains asset package information internally for future needs.</para>
        /// </summary>
        protected readonly AssetPackageRepository _assetPackageRepository;
        /// <summary>
        /// A placeholder asset data source.
        /// <para>This provides a predefined set of placeholder asset data.</para>
        /// </summary>
        protected readonly IPlaceholderAssetDataSource _placeholderAssetDataSource;
        /// <summary>
        /// An asset package cache reader.
        /// <para>This provides access to cached asset packages for internal use.</para>
        /// </summary>
        protected readonly IAssetPackageCacheReader _assetPackageCacheReader;
        /// <summary>
        /// An asset package cache writer.
        /// <para>This provides a mechanism to cache asset package for future use.</para>
        /// </summary>
        protected readonly IAssetPackageCacheWriter _assetPackageCacheWriter;
        /// <summary>
        /// An Url resolver JSON deserializer.
        /// <para>This deserialized raw JSON data into Url resolver instance.</para>
        /// </summary>
        protected readonly IJsonDeserializer<IUrlResolver> _urlResolverDeserializer;

        /// <summary>
        /// A cache for the Asset property JSON deserializer.
        /// </summary>
        private IJsonDeserializer<IAssetProperty> _assetPropertyDeserializer;


        /// <summary>
        /// Construct an instance of the BaseAssetDeserializerFactory.
        /// </summary>
        /// <param name="dependenciesProvider">The deserializer dependencies provider.</param>
        /// <param name="assetPackageRepository">The asset package repository.</param>
        /// <param name="placeholderAssetDataSource">
        /// The placeholder asset data source.
        /// </param>
        /// <param name="assetPackageCacheReader">
        /// The asset package cache reader.
        /// </param>
        /// <param name="assetPackageCacheWriter">
        /// The asset package cache writer.
        /// </param>
        /// <param name="urlResolverDeserializer">
        /// The Url resolver deserializer.
        /// </param>
        protected BaseAssetDeserializerFactory(
            IDeserializerDependenciesProvider dependenciesProvider,
            AssetPackageRepository assetPackageRepository,
            IPlaceholderAssetDataSource placeholderAssetDataSource,
            IAssetPackageCacheReader assetPackageCacheReader,
            IAssetPackageCacheWriter assetPackageCacheWriter,
            IJsonDeserializer<IUrlResolver> urlResolverDeserializer)
        {
            _dependenciesProvider = dependenciesProvider;
            _assetPackageRepository = assetPackageRepository;
            _placeholderAssetDataSource = placeholderAssetDataSource;
            _assetPackageCacheReader = assetPackageCacheReader;
            _assetPackageCacheWriter = assetPackageCacheWriter;
            _urlResolverDeserializer = urlResolverDeserializer;
        }


        /// <summary>
        /// Create a deserializer for deserializing JSON data into Asset representation instance(s).
        /// <para>
        /// The deserializer is capable to deserializer representation instances
        /// of all built-in Asset types, and additional Asset representation
        /// deserializer(s) if you inject it/them via the <c>AddCustomAssetRepresentationDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>A new Asset representation(s) JSON deserializer.</returns>
        public IJsonDeserializer<IAssetRepresentation> CreateAssetRepresentationDeserializer()
        {
            // The representation kind is taken from the "type" of the first entry in the asset's
            // "components" array, so any later components never affect which deserializer is
            // picked. No fallback is set here, unlike the episode groups, so only the registered
            // keys below have a handler.
            JsonDeserializerGroup<IAssetRepresentation> assetRepresentationDeserializerGroup =
                new JsonDeserializerGroup<IAssetRepresentation>(
                    nullObjectDeserializer: null,
                    getJsonTypeOverride: ReadAssetComponentType);

            // Built-in Asset representation DESERIALIZERS below:
            assetRepresentationDeserializerGroup.SetDeserializer("image-representation",
                new ImageAssetRepresentationJsonDeserializer(
                    GetPlaceholder<IImageAssetInstance>(), GetAssetPropertyDeserializer(), _assetPackageRepository
                )
            );
            // The key "audio" also appears in the package group below; the two groups are
            // separate, so the same key does not clash.
            assetRepresentationDeserializerGroup.SetDeserializer("audio",
                new AudioAssetRepresentationJsonDeserializer(
                    GetAssetPropertyDeserializer(), _assetPackageRepository
                )
            );

            // Custom Asset representation DESERIALIZERS below:
            AddCustomAssetRepresentationDeserializers(assetRepresentationDeserializerGroup);

            // A new group is built on every call and never cached, unlike the property
            // deserializer, so each caller gets its own instance, custom additions included.
            return assetRepresentationDeserializerGroup;
        }
        /// <summary>
        /// Create a deserializer for deserializing JSON data into Asset package(s).
        /// <para>
        /// The deserializer is capable to deserializer package instances
        /// of all built-in Asset types, and additional Asset package(s)
        /// deserializer(s) if you inject it/them via the <c>AddCustomAssetPackageDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>A new Asset package JSON deserializer.</returns>
        public IJsonDeserializer<IAssetPackage> CreateAssetPackageDeserializer()
        {
            // Built with no fallback argument, so a package type outside the keys registered here
            // and in AddCustomAssetPackageDeserializers has no handler in this group.
            JsonDeserializerGroup<IAssetPackage> assetPackageDeserializerGroup =
                new JsonDeserializerGroup<IAssetPackage>();

            // Built-in Asset package DESERIALIZERS below:
            assetPackageDeserializerGroup.SetDeserializer("asset-bundle",
                new AssetBundleAssetPackageJsonDeserializer(
                    _urlResolverDeserializer, _assetPackageCacheReader, _assetPackageCacheWriter
                )
            );
            // All three package kinds share the same URL resolver and cache reader and writer, so
            // packages of every kind go through one cache.
            assetPackageDeserializerGroup.SetDeserializer("image",
                new ImageAssetPackageJsonDeserializer(
                    _urlResolverDeserializer, _assetPackageCacheReader, _assetPackageCacheWriter
                )
            );
            assetPackageDeserializerGroup.SetDeserializer("audio",
                new AudioAssetPackageJsonDeserializer(
                    _urlResolverDeserializer, _assetPackageCacheReader, _assetPackageCacheWriter
                )
            );

            // Custom Asset package DESERIALIZERS below:
            AddCustomAssetPackageDeserializers(assetPackageDeserializerGroup);

            // Like the representation deserializer, this is rebuilt on every call rather than
            // cached.
            return assetPackageDeserializerGroup;
        }
        /// <summary>
        /// Get the deserializer for deserializing JSON data into Asset properties.
        /// <para>
        /// The deserializer is capable to deserializer properties
        /// of all built-in Asset types, and additional Asset property
        /// deserializer(s) if you inject it/them via the <c>AddCustomAssetPropertyDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>A new Asset property JSON deserializer.</returns>
        public IJsonDeserializer<IAssetProperty> GetAssetPropertyDeserializer()
        {
            // The first result is cached and returned from then on, so
            // AddCustomAssetPropertyDeserializers runs at most once per factory and what it
            // registers stays for the factory's lifetime.
            if (_assetPropertyDeserializer != null)
                return _assetPropertyDeserializer;


            // Built with no fallback argument, so property types other than the registered keys
            // have no handler in this group.
            JsonDeserializerGroup<IAssetProperty> assetPropertyDeserializerGroup =
                new JsonDeserializerGroup<IAssetProperty>();
            
            // Built-in Asset property DESERIALIZERS below:
            assetPropertyDeserializerGroup.SetDeserializer("text-input", 
                new ValueInputAssetPropertyJsonDeserializer<string>(_dependenciesProvider.GetMarker)
            );
            // Text and bool inputs share one generic deserializer and differ only in the value
            // type; colour input has its own class.
            assetPropertyDeserializerGroup.SetDeserializer("bool-input", 
                new ValueInputAssetPropertyJsonDeserializer<bool>(_dependenciesProvider.GetMarker)
            );
            assetPropertyDeserializerGroup.SetDeserializer("color-input",
                new ColorInputAssetPropertyJsonDeserializer(_dependenciesProvider.GetMarker)
            );


            // Custom Asset property DESERIALIZERS below:
            AddCustomAssetPropertyDeserializers(assetPropertyDeserializerGroup);

            // The cache is filled only after the custom hook returns; if the hook throws, nothing
            // is cached and the next call builds the group again.
            _assetPropertyDeserializer = assetPropertyDeserializerGroup;
            return assetPropertyDeserializerGroup;
        }

        /// <summary>
        /// Add additional Asset representation deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Asset representation deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomAssetRepresentationDeserializers(
            IJsonDeserializerGroup<IAssetRepresentation> deserializerGroup)
        { }
        /// <summary>
        /// Add additional Asset package deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Asset package deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomAssetPackageDeserializers(
            IJsonDeserializerGroup<IAssetPackage> deserializerGroup)
        { }
        /// <summary>
        /// Add additional Asset property deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Asset property deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomAssetPropertyDeserializers(
            IJsonDeserializerGroup<IAssetProperty> deserializerGroup)
        { }

        /// <summary>
        /// Get a placeholder asset data for the given asset type.
        /// </summary>
        /// <typeparam name="T">The asset instance type for placeholder asset.</typeparam>
        /// <returns>A placeholder asset data instance.</returns>
        protected PlaceholderAssetData GetPlaceholder<T>() where T : class, IAssetInstance
        {
            // Representation deserializers get their placeholder here, when the factory builds
            // them, not when an asset is read.
            return _placeholderAssetDataSource.GetPlaceholderAssetData<T>();
        }

        /// <summary>
        /// Read the component type within the given Asset JSON.
        /// </summary>
        /// <param name="assetJson">The Asset JSON data.</param>
        /// <returns>The component type string.</returns>
        private string ReadAssetComponentType(JToken assetJson)
        {
            // Assumes "components" exists and holds at least one entry; if it is missing or empty,
            // the lookups fail instead of falling back.
            JArray componentsJson = assetJson.Value<JArray>("components");
            JToken firstComponentJson = componentsJson[0];
            return firstComponentJson.Value<string>("type");
        }
    }
}
