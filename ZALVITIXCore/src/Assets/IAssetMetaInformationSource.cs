namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// The base of the interfaces through which an asset describes itself.
    /// </summary>
    public interface IAssetMetaInformationSource
    {
    }
}
