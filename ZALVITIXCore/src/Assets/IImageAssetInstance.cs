namespace ZALVITIX.Core.Assets {
    using UnityEngine;
    using RSG;

    /// <summary>
    /// Asset instance of image asset
    /// </summary>
    public interface IImageAssetInstance : IAssetInstance {

        /// <summary>
        /// Gets the sprite.
        /// </summary>
        /// <value>The sprite.</value>
        Sprite Sprite { get; }
    }
}
