/*
 * Declares an option backed by an asset instance with confirm text, set up asynchronously through
 * InitializeAsync from a customized asset ID and an IStaging.
 */
using ZALVITIX.Core.Options;
using RSG;
using UnityEngine;
using ZALVITIX.Core.Assets;

namespace ZALVITIX.GraphicNovel.Options
{
    public interface ICustomizationOption : IOption
    {
        IAssetInstance AssetInstance { get; }
        string ConfirmText { get; }

        IPromise InitializeAsync( string customizedAssetID, IStaging staging );
    }
}
