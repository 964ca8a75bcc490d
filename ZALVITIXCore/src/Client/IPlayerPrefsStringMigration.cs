namespace ZALVITIX.Core.Client {
    /// <summary>
    /// One step from SrcVersionNumber to DestVersionNumber. SrcKey and DestKey may differ, so a
    /// step can move a value to a new key while transforming it.
    /// </summary>
    public interface IPlayerPrefsStringMigration {
        /// <summary>
        /// Source version number
        /// </summary>
        int SrcVersionNumber { get; }

        /// <summary>
        /// Destination version number
        /// </summary>
        int DestVersionNumber { get; }

        /// <summary>
        /// Source PlayerPrefs key
        /// </summary>
        string SrcKey { get; }

        /// <summary>
        /// Destination PlayerPrefs key
        /// </summary>
        string DestKey { get; }

        /// <summary>
        /// Transform incoming srcValue and return a migrated value for the destinaion key
        /// </summary>
        string Migrate(string srcValue);
    }
}
