namespace Fungus
{
    /// <summary>
    /// Specifies display behaviour of an object.
    /// </summary>
    public enum DisplayType
    {
        /// <summary>No change to current display status.</summary>
        None,
        /// <summary>Show (and turn on) the object.</summary>
        Show,
        /// <summary>Hide the object.</summary>
        Hide,
        /// <summary>Replace the object only (not compatible with Hide or Show).</summary>
        Replace,
        /// <summary>Move the object to the front of the renderer sorting order (only SpriteRenderers)</summary>
        MoveToFront
    }
}
