namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// An asset instance that is a location: the start and end of a location transition.
    /// </summary>
    public interface ILocationAssetInstance : IAssetInstance
    {
    }
}
