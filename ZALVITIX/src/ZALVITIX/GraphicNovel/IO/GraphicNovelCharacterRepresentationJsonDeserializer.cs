/*
 * Builds the representation of a graphic novel character asset from its JSON components array.
 * FromJson looks for a "graphic-novel-character" component: when present it reads the body's
 * content ID, properties and asset package for a full representation, otherwise it builds a holder
 * with no content ID, body or properties. Both paths first read an optional "phone-contact" avatar
 * into the _avatar field, which CreateAssetRepresentation then hands to the new
 * GraphicNovelCharacterRepresentation. That field therefore carries state between calls inside one
 * FromJson and is overwritten by the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovel.IO
{
    /// <summary>
    /// Deserialize a JSON representation to an <see cref="IGraphicNovelCharacter"/> asset
    /// representation
    /// </summary>
    public class GraphicNovelCharacterRepresentationJsonDeserializer :
        BaseAssetRepresentationJsonDeserializer
    {
        private readonly PlaceholderAssetData _placeholderAssetData;
        private readonly Func<string> _getPlayerCharacterID;
        /// <summary>
        /// Set by each FromJson path just before CreateAssetRepresentation reads it; null when no
        /// usable phone-contact component exists.
        /// </summary>
        private CharacterAvatar _avatar;

        public GraphicNovelCharacterRepresentationJsonDeserializer(
            PlaceholderAssetData placeholderAssetData,
            IJsonDeserializer<IAssetProperty> assetPropertyDeserializer,
            AssetPackageRepository assetPackageRepository,
            Func<string> getPlayerCharacterID)
            : base(assetPropertyDeserializer, assetPackageRepository)
        {
            _placeholderAssetData = placeholderAssetData;
            _getPlayerCharacterID = getPlayerCharacterID;
        }

        public override IAssetRepresentation FromJson(JToken json)
        {
            var id = json.Value<string>("id");
            var name = json.Value<string>("name");
            var componentsJsonArray = json.Value<JArray>("components");
            var representationJson = ReadAssetRepresentationJsonFromComponents(componentsJsonArray);
            // Only the presence of the character component decides the path; its content is not
            // checked here.
            bool isFullRepresentation = representationJson != null;

            return isFullRepresentation
                ? CreateFullAssetRepresentation(id, name, componentsJsonArray, representationJson)
                : CreateAvatarHolder(id, name, componentsJsonArray);
        }

        private IAssetRepresentation CreateFullAssetRepresentation(
            string assetID,
            string name,
            JArray componentsJsonArray,
            JToken representationJson)
        {
            var bodyJson = representationJson.Value<JObject>("body");
            var contentID = bodyJson.Value<string>("contentId");
            var assetProperties = ReadAssetPropertiesFromBodyJson(bodyJson);
            IAssetPackage assetPackage = null;
            var assetPackageID = bodyJson.Value<string>("assetPackageId");

            // An unknown package ID leaves assetPackage null, which CreateAssetRepresentation
            // replaces with an empty package.
            if (_assetPackageRepository.HasAssetPackage(assetPackageID))
            {
                assetPackage = _assetPackageRepository.GetAssetPackage(assetPackageID);
            }

            // Must run before CreateAssetRepresentation, which reads _avatar from the field
            // instead of taking it as an argument.
            _avatar = ReadAvatarFromComponents(componentsJsonArray);
            return CreateAssetRepresentation(assetID, contentID, name, bodyJson, assetProperties, assetPackage);
        }

        private IAssetRepresentation CreateAvatarHolder(string assetID, string name,
            JArray componentsJsonArray)
        {
            _avatar = ReadAvatarFromComponents(componentsJsonArray);
            return CreateAssetRepresentation(assetID, null, name, null, new List<IAssetProperty>());
        }

        protected override IAssetRepresentation CreateAssetRepresentation(
            string assetID,
            string contentID,
            string name,
            JToken bodyJson,
            IEnumerable<IAssetProperty> assetProperties,
            IAssetPackage assetPackage = null)
        {
            // A null package, or one not holding AssetBundle content, falls back to
            // NullAssetPackage, so the registry check below always has a package to query.
            var assetBundlePackage = assetPackage as IAssetPackage<AssetBundle> ??
                new NullAssetPackage<AssetBundle>();
            
            IAssetPackageContentLoader<GameObject> loader;

            // A loader already registered in the package for this content ID wins; otherwise a
            // generic AssetBundle loader is created for the ID.
            if (assetBundlePackage.ContentLoaderRegistry.HasLoader(contentID))
            {
                loader = assetBundlePackage.ContentLoaderRegistry.GetLoader<GameObject>(contentID);
            }
            else
            {
                loader = new AssetBundleContentLoader<GameObject>(assetBundlePackage, contentID);
            }
            
            // The placeholder is read through a closure each time it is invoked, and the cast
            // gives null if the placeholder object is not a character.
            return new GraphicNovelCharacterRepresentation(
                _getPlayerCharacterID,
                _avatar,
                assetID,
                name,
                assetProperties,
                loader, 
                () => _placeholderAssetData.AssetObject as IGraphicNovelCharacter);

        }

        private JToken ReadAssetRepresentationJsonFromComponents(JArray componentsJsonArray)
        {
            return ReadComponentJsonFromArray(
                "graphic-novel-character",
                componentsJsonArray);
        }

        private CharacterAvatar ReadAvatarFromComponents(JArray componentsJsonArray)
        {
            var avatarComponent = ReadComponentJsonFromArray(
                "phone-contact",
                componentsJsonArray);

            if (avatarComponent == null)
            {
                return null;
            }

            var componentBody = avatarComponent.Value<JObject>("body");
            var properties = ReadAssetPropertiesFromBodyJson(componentBody);
            // Only the first property of the phone-contact body is used; the predicate accepts
            // everything, so this is simply the first element, or null for an empty list.
            var contentIDProperty = properties.FirstOrDefault(_ => true) as
                IAssetInputProperty;

            return contentIDProperty != null
                ? new CharacterAvatar(contentIDProperty)
                : null;
        }

        private JToken ReadComponentJsonFromArray(
            string componentType,
            JArray componentsJsonArray)
        {
            // Linear scan returning the first component whose type matches, so later duplicates
            // are ignored and no match gives null; the array itself must not be null.
            foreach (var componentJson in componentsJsonArray)
            {
                if (componentJson.Value<string>("type") == componentType)
                {
                    return componentJson;
                }
            }

            return null;
        }
    }
}
