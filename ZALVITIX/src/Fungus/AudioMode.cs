namespace Fungus
{
    /// <summary>
    /// How audio is played when text is displayed.
    /// </summary>
    public enum AudioMode
    {
        /// <summary>
        /// Values are implicit, so inserting a member shifts the values after it.
        /// </summary>
        Beeps,
        SoundEffect
    };
}
