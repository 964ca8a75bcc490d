namespace ZALVITIX.Mobile.GameSparks
{
	public static class LogEventKeyConstants
	{
        /// <summary>
        /// Log event key string; its exact casing and underscore are part of the key.
        /// </summary>
        public const string PushDeregister = "PUSH_Deregister";
	}
}
