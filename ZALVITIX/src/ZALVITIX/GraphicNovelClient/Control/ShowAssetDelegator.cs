/*
 * Routes asset instances to the stage. ShowAsset sets locations on the location controller and
 * plays audio through the looping audio player, and it ignores other asset types. RefreshAsset
 * re-applies a location or character only when its AssetID matches the one currently on stage,
 * hiding the old one first.
 */
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Audio;
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class ShowAssetDelegator
    {
        private readonly LocationController _locationController;
        private readonly GraphicNovelCharacterController _characterController;
        private readonly ISavedLoopingAudioPlayer _audioPlayer;
        
        
        public ShowAssetDelegator(LocationController locationController, GraphicNovelCharacterController characterController, ISavedLoopingAudioPlayer audioPlayer)
        {
            _locationController = locationController;
            _characterController = characterController;
            _audioPlayer = audioPlayer;
        }
        
        
        public void ShowAsset(IAssetInstance assetInstance)
        {
            if (assetInstance is IGraphicNovelLocation)
            {
                ShowLocation(assetInstance as IGraphicNovelLocation);
            }
            else if (assetInstance is IAudioAssetInstance)
            {
                _audioPlayer.Play(assetInstance as IAudioAssetInstance);
            }
        }
        
        
        public void RefreshAsset(IAssetInstance assetInstance)
        {
            // The match is on AssetID: refreshing an instance whose ID differs from the current
            // location's or character's does nothing.
            if (assetInstance is IGraphicNovelLocation &&
                assetInstance.AssetID == _locationController.CurrentLocation?.AssetID)
            {
                _locationController.HideCurrentLocation();
                _locationController.SetLocation(assetInstance as IGraphicNovelLocation);
            }
            else if (assetInstance is IGraphicNovelCharacter &&
                     assetInstance.AssetID == _characterController.CurrentCharacter?.AssetID)
            {
                // The character controller is also reset before ShowCharacter. The location path
                // only hides before SetLocation.
                _characterController.HideCurrentCharacter();
                _characterController.Reset();
                _characterController.ShowCharacter(assetInstance as IGraphicNovelCharacter);
            }
        }


        private void ShowLocation(IGraphicNovelLocation location)
        {
            _locationController.SetLocation(location);
        }
    }
}
