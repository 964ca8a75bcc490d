namespace ZALVITIX.Core.Assets {
    using ZALVITIX.Core.Messages;
    using UnityEngine;

    /// <summary>
    /// Instance of an audio asset
    /// </summary>
    public interface IAudioAssetInstance : IAssetInstance {

        /// <summary>
        /// Gets the AudioClip from this instance
        /// </summary>
        /// <value>The audio clip</value>
        AudioClip AudioClip { get; }

        /// <summary>
        /// The new keyword redeclares IsActive with a setter, so audio instances can be switched
        /// through this interface. The IAssetInstance view stays read-only.
        /// </summary>
        new bool IsActive { get; set; }

        /// <summary>
        /// Gets the type of the audio sample, background sound or sample.
        /// </summary>
        /// <value>The type of the audio.</value>
        MessageAudioType? AudioType { get; set; }

        /// <summary>
        /// Gets the pitch of the audio file.
        /// </summary>
        /// <value>The pitch.</value>
        float Pitch { get; set; }


        /// <summary>
        /// Gets the volume of the audio file.
        /// </summary>
        /// <value>The volume.</value>
        float Volume { get; set; }
    }
}
