/*
 * Mirrors the string value of an input asset property into CurrentValue and raises ValueChanged
 * whenever that value actually changes. SetAssetProperty moves the subscription to the new
 * property and copies its current value at once.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Stores a text value from asset property
    /// </summary>
    [Serializable]
    public class TextInputAssetCapability : IValueInputAssetCapability<string>
    {
        [SerializeField] private string _capabilityID;
        [SerializeField] private string _capabilityName;

        public string ID => _capabilityID;

        public string Name => _capabilityName;

        public string Type => "text-input";

        public event Action ValueChanged;

        public string CurrentValue
        {
            get { return _currentValue; }
            private set
            {
                var oldValue = _currentValue;
                _currentValue = value;

                // The string != operator compares contents, so assigning equal text, or null
                // twice, raises nothing.
                if (value != oldValue)
                {
                    ValueChanged?.Invoke();
                }
            }
        }

        private string _currentValue;

        private IValueInputAssetProperty<string> _assetProperty;

        public void SetAssetProperty(IValueInputAssetProperty<string> assetProperty)
        {
            if (_assetProperty != null)
            {
                // Unsubscribing first stops the previous property from overwriting CurrentValue
                // later.
                _assetProperty.InputValueChanged -= AssetProperty_InputValueChanged;
            }

            _assetProperty = assetProperty;
            _assetProperty.InputValueChanged += AssetProperty_InputValueChanged;

            // Copying the value here raises ValueChanged immediately if it differs from the value
            // taken from the previous property.
            CurrentValue = _assetProperty.InputValue;
        }

        private void AssetProperty_InputValueChanged(string value)
        {
            CurrentValue = value;
        }
    }
}
