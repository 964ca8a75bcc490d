using ZALVITIX.Core;

namespace ZALVITIX.Mobile.GameSparks
{
    /// <summary>
    /// An entry of the downloadables registry (an episode or an image), kept under its download code.
    /// </summary>
    public interface IDownloadableMetadata : IIDIdentified<string>
    {
    }
}
