/*
 * Sends a start time to the remote server and resolves with the server's response.
 */
using RSG;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
    public interface IStartTimeRemoteServerConnector
    {
        IPromise<StartTimeServerResponse> SendRemoteServerStartTimeAsync( StartTime startTime );
    }
}
