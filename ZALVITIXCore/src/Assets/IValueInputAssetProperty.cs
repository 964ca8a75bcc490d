namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Typed value property, read by IValueInputAssetCapability through SetAssetProperty.
    /// </summary>
    public interface IValueInputAssetProperty<T>:IAssetProperty {
        /// <summary>
        /// Value of the requested input asset. Used by implementations of IValueInputAssetProperty
        /// </summary>
        /// <value>The input value.</value>
        T InputValue { get; }

        /// <summary>
        /// Event fired when IValueInputAssetProperty value has changed.
        /// </summary>
        event System.Action<T> InputValueChanged;
    }
}
