namespace ZALVITIX.Mobile.PushNotifications
{
    /// <summary>
    /// Interface specific to push notification registration logic
    /// </summary>
    public interface IPushNotificationRegistrationController
    {
        /// <summary>
        /// Read this before calling Register or Deregister.
        /// </summary>
        bool IsRegistered { get; }
        void Register();
        void Deregister();
    }
}
