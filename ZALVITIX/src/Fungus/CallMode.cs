namespace Fungus
{
    /// <summary>
    /// Specifies behavior of Call command.
    /// </summary>
    public enum CallMode
    {
        /// <summary>Stop the calling block.</summary>
        Stop,
        /// <summary>Continue executing the next command in the calling block.</summary>
        Continue,
        /// <summary>Wait for the called block to finish before continuing executing the next command in the calling block.</summary>
        WaitUntilFinished
    }
}
