using System.Collections.Generic;

namespace ZALVITIX.Core.Assets {

    /// <summary>
    /// Represents the ability of an asset to require other assets e.g.
    /// image assets require an arbitrary number of attachments or children
    /// </summary>
    public interface IAssetInputCapable {
        /// <summary>
        /// Inputs through which this asset binds to other asset instances, each described by an
        /// IAssetInputCapability.
        /// </summary>
        IEnumerable<IAssetInputCapability> AssetInputs {
            get;
        }
    }
}
