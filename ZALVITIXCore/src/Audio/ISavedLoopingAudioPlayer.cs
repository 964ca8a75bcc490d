/*
 * Contract for playing one given audio asset instance.
 */
namespace ZALVITIX.Core.Audio {
    using ZALVITIX.Core.Assets;
    using ZALVITIX.Core.Messages;

    public interface ISavedLoopingAudioPlayer {
        void Play(IAudioAssetInstance audioAsset);
    }
}
