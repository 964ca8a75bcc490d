/*
 * Registers the graphic-novel asset formats with the base deserializer factory, keyed by the type
 * strings used in asset JSON. Each override receives a deserializer group and sets one
 * deserializer per key. Representation deserializers get a placeholder, the asset property
 * deserializer and the shared package repository. Package deserializers get the URL resolver
 * deserializer and the cache reader and writer held by the base class. The player character ID
 * getter is the only extra dependency and goes only to the character deserializer.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.GraphicNovel.Assets;


namespace ZALVITIX.GraphicNovel.IO
{
	public class GraphicNovelAssetDeserializerFactory : BaseAssetDeserializerFactory
	{
		/// <summary>
		/// Kept as a delegate and handed on uncalled, so the character deserializer reads the ID
		/// when it calls it rather than when the factory is built.
		/// </summary>
		private readonly Func<string> _getPlayerCharacterID;

		public GraphicNovelAssetDeserializerFactory(
			IDeserializerDependenciesProvider dependenciesProvider, 
			AssetPackageRepository assetPackageRepository, 
			IPlaceholderAssetDataSource placeholderAssetDataSource,
			IAssetPackageCacheReader assetPackageCacheReader,
			IAssetPackageCacheWriter assetPackageCacheWriter,
			IJsonDeserializer<IUrlResolver> urlResolverDeserializer,
			Func<string> getPlayerCharacterID
		) : base(
			dependenciesProvider, 
			assetPackageRepository, 
			placeholderAssetDataSource,
			assetPackageCacheReader,
			assetPackageCacheWriter,
			urlResolverDeserializer
		)
		{
			_getPlayerCharacterID = getPlayerCharacterID;
		}

		#region Overrides of BaseAssetDeserializerFactory

		protected override void AddCustomAssetRepresentationDeserializers(IJsonDeserializerGroup<IAssetRepresentation> deserializerGroup)
		{
			var graphicNovelCharacterRepresentationJsonDeserializer = new GraphicNovelCharacterRepresentationJsonDeserializer(
				GetPlaceholder<IGraphicNovelCharacter>(), 
				GetAssetPropertyDeserializer(), 
				_assetPackageRepository,
				_getPlayerCharacterID
			);
			// One instance serves both keys, so character and phone-contact JSON are read the same
			// way.
			deserializerGroup.SetDeserializer("graphic-novel-character", graphicNovelCharacterRepresentationJsonDeserializer);
			deserializerGroup.SetDeserializer("phone-contact", graphicNovelCharacterRepresentationJsonDeserializer);

			var graphicNovelLocationRepresentationJsonDeserializer = new GraphicNovelLocationRepresentationJsonDeserializer(
				GetPlaceholder<IGraphicNovelLocation>(),
				GetAssetPropertyDeserializer(),
				_assetPackageRepository
			);
			deserializerGroup.SetDeserializer("graphic-novel-location", graphicNovelLocationRepresentationJsonDeserializer);

			var graphicNovelSettingsRepresentationJsonDeserializer = new GraphicNovelSettingsRepresentationJsonDeserializer(
				GetAssetPropertyDeserializer(),
				_assetPackageRepository
			);
			deserializerGroup.SetDeserializer("graphic-novel-settings", graphicNovelSettingsRepresentationJsonDeserializer);

			// Faces use the generic prefab representation deserializer typed to
			// IGraphicNovelCharacterFace rather than a dedicated class.
			var graphicNovelCharacterFacRepresentationJsonDeserializer = new PrefabAssetRepresentationJsonDeserializer<IGraphicNovelCharacterFace>(
				GetPlaceholder<IGraphicNovelCharacterFace>(),
				GetAssetPropertyDeserializer(),
				_assetPackageRepository
			);
			deserializerGroup.SetDeserializer("graphic-novel-character-face", graphicNovelCharacterFacRepresentationJsonDeserializer);
		}

		protected override void AddCustomAssetPropertyDeserializers(IJsonDeserializerGroup<IAssetProperty> deserializerGroup)
		{
			// This instance is also shared by two keys; the marker lookup is passed as a method
			// group from the dependencies provider.
			var assetInputPropertyJsonDeserializer = new AssetInputPropertyJsonDeserializer(_dependenciesProvider.GetMarker);
			deserializerGroup.SetDeserializer("asset-input", assetInputPropertyJsonDeserializer);
			deserializerGroup.SetDeserializer("phone-contact-avatar", assetInputPropertyJsonDeserializer);

			deserializerGroup.SetDeserializer("emotion", new EmotionAssetPropertyJsonDeserializer());

			deserializerGroup.SetDeserializer("zone", new LocationZoneAssetPropertyJsonDeserializer());
		}

		protected override void AddCustomAssetPackageDeserializers(IJsonDeserializerGroup<IAssetPackage> deserializerGroup)
		{
			// The base registrations run first, and the three keys below are set after them.
			base.AddCustomAssetPackageDeserializers(deserializerGroup);
			deserializerGroup.SetDeserializer("asset-bundle", new PELRIMEXAssetBundleAssetPackageJsonDeserializer(
				_urlResolverDeserializer,
				_assetPackageCacheReader, 
				_assetPackageCacheWriter
			));
			deserializerGroup.SetDeserializer("image", new PELRIMEXImageAssetPackageJsonDeserializer(
				_urlResolverDeserializer,
				_assetPackageCacheReader,
				_assetPackageCacheWriter
			));
			deserializerGroup.SetDeserializer("audio", new PELRIMEXAudioAssetPackageJsonDeserializer(
				_urlResolverDeserializer,
				_assetPackageCacheReader,
				_assetPackageCacheWriter
			));
		}

		#endregion


	}
}
