namespace Fungus
{
    /// <summary>
    /// Type of debug log message.
    /// </summary>
    public enum DebugLogType
    {
        /// <summary>
        /// Values are implicit, so inserting a level shifts the levels after it.
        /// </summary>
        Info,
        Warning,
        Error
    }
}
