/*
 * Builds graphic novel character instances from a prefab asset. On each instance it records
 * whether that character is the player and attaches the avatar given at construction.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class GraphicNovelCharacterRepresentation : PrefabAssetRepresentation<IGraphicNovelCharacter>
    {
        private readonly Func<String> _getPlayerCharacterID;
        private readonly CharacterAvatar _avatar;

        public GraphicNovelCharacterRepresentation(Func<String> getPlayerCharacterID, CharacterAvatar avatar, String assetID, String name,
            IEnumerable<IAssetProperty> assetProperties, IAssetPackageContentLoader<GameObject> assetPackageContentLoader, Func<IGraphicNovelCharacter> getPlaceholder)
            : base(assetID, name, assetProperties, assetPackageContentLoader, getPlaceholder)
        {
            _getPlayerCharacterID = getPlayerCharacterID;
            _avatar = avatar;
        }

        protected override void PerformCustomInitialization(IGraphicNovelCharacter assetInstance)
        {
            // The player ID is fetched again for every instance, so a change of player affects
            // instances made later. A null delegate, or an ID that differs from AssetID under
            // ordinary case-sensitive string equality, leaves IsPlayer false.
            assetInstance.IsPlayer = _getPlayerCharacterID != null && _getPlayerCharacterID() == AssetID;

            assetInstance.Avatar = _avatar;
        }
    }
}
