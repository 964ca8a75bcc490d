namespace ZALVITIX.Core.Assets {
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Meta information source for a collection of images
    /// </summary>
    public interface IImageAssetCollectionMetaInformationSource : IAssetMetaInformationSource {
        /// <summary>
        /// All sprites of the collection, exposed as one sequence.
        /// </summary>
        IEnumerable<Sprite> Sprites {
            get;
        }
    }
}
