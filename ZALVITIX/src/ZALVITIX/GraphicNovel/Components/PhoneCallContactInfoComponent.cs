/*
 * Holds the character shown as a phone call's contact, loading it from an asset ID given at
 * construction. Initialization resolves at once when the ID is null or blank; otherwise it fetches
 * the asset instance, stores it as Character and raises CharacterLoaded so listeners can update.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.GraphicNovel.Assets;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Components
{
    public class PhoneCallContactInfoComponent : IModuleComponent, IAssetDependentInitializable
    {
        private readonly string _characterAssetID;

        public PhoneCallContactInfoComponent(string id, string characterAssetID)
        {
            ID = id;
            _characterAssetID = characterAssetID;
        }
        public string ID { get; private set; }

        public IGraphicNovelCharacter Character { get; private set; }

        public event Action<IGraphicNovelCharacter> CharacterLoaded;

        public IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            if( String.IsNullOrWhiteSpace(_characterAssetID) )
            {
                return Promise.Resolved();
            }

            return assetInstanceSource.GetInstanceAsync(_characterAssetID)
                .Then((IAssetInstance instance) =>
                {
                    SetCharacterAssetInstance(instance);
                }
            );
        }

        private void SetCharacterAssetInstance(IAssetInstance assetInstance)
        {
            // The cast yields null when the asset is not a character; Character then stays null,
            // an error is logged, and CharacterLoaded is not raised.
            Character = assetInstance as IGraphicNovelCharacter;
            if( Character == null )
            {
                Debug.LogError( GetType() + " could not find a character for asset ID " + _characterAssetID );
            }
            else if( CharacterLoaded != null )
            {
                CharacterLoaded( Character );
            }
        }
    }
}
