namespace ZALVITIX.Core.Assets {
    using RSG;

    /// <summary>
    /// Value input capability allows binding to values of specific type that can be inputed by the user.
    /// The value is represented by an IValueAssetInput.
    /// 
    /// Note that the type is not required to have one specific name - use IValueInputAssetNamedProperty for value assets
    /// to support specific naming for properties
    /// </summary>
    public interface IValueInputAssetCapability<T> : IAssetCapability {
        /// <summary>
        /// Latest value from the bound property. ValueChanged reports updates.
        /// </summary>
        T CurrentValue {
            get;
        }

        /// <summary>
        /// Raised when value of input of this capability changed.
        /// </summary>
        event System.Action ValueChanged;

        /// <summary>
        /// Binds the property that supplies CurrentValue.
        /// </summary>
        void SetAssetProperty(IValueInputAssetProperty<T> assetProperty);
    }
}
