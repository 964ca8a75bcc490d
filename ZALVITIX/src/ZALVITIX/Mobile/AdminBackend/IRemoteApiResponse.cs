/*
 * Declares a remote response with no-internet, connection-error and error flags, plus raw JSON for
 * the body and for the errors.
 */
namespace ZALVITIX.Mobile.AdminBackend
{
    public interface IRemoteApiResponse
    {
        bool IsNoInternetResponse { get; }
        bool IsConnectionErrorResponse { get; }

        bool HasErrors { get; }
        string JsonString { get; }
        string ErrorsJsonString { get; }
    }
}
