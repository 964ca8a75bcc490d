namespace ZALVITIX.Mobile.AdminBackend
{
    /// <summary>
    /// The backend's answer: the response JSON, or the errors JSON ({"code":..,"message":..}).
    /// Neither means no answer came: a connection error.
    /// </summary>
    public class AdminBackendResponse : IRemoteApiResponse
    {
        public AdminBackendResponse(string jsonString, string errorsJsonString)
        {
            JsonString = jsonString;
            ErrorsJsonString = errorsJsonString;
            if (jsonString == null && errorsJsonString == null)
            {
                ErrorsJsonString = "{\"message\":\"The admin backend could not be reached\"}";
                IsConnectionErrorResponse = true;
            }
        }

        public bool IsNoInternetResponse => false;
        public bool IsConnectionErrorResponse { get; private set; }
        public bool HasErrors => ErrorsJsonString != null;
        public string JsonString { get; private set; }
        public string ErrorsJsonString { get; private set; }
    }
}
