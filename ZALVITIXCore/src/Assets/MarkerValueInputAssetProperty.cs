/*
 * Supplies a typed input value read from a marker that a factory provides on first access. After
 * the first successful fetch, the marker is subscribed, and each of its changes is forwarded with
 * its value through InputValueChanged.
 */
using System;
using ZALVITIX.Core.Framework;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class MarkerValueInputAssetProperty<T> : BaseValueInputAssetProperty<T>
    {
        public override T InputValue => GetInputValue();

        private readonly Func<IMarker<T>> _getInputMarker;
        private IMarker<T> _inputMarker;

        public MarkerValueInputAssetProperty(
            string id,
            string name,
            string capabilityID,
            Func<IMarker<T>> getInputMarker) : base(id, name, capabilityID)
        {
            _getInputMarker = getInputMarker;
        }

        private void InitializeMarker()
        {
            _inputMarker = _getInputMarker();
            if (_inputMarker != null)
            {
                _inputMarker.ValueChanged += InputMarker_ValueChanged;
            }
        }

        private T GetInputValue()
        {
            if (_inputMarker == null)
            {
                InitializeMarker();
            }

            if (_inputMarker != null)
            { 
                return _inputMarker.Value;
            }
            else
            {
                Debug.LogError(String.Format("Null {0} in {1}", typeof(IMarker), GetType()));
                // Without a marker, every read logs an error and returns default(T), for example 0
                // for int or null for a reference type. The next read tries the factory again.
                return default(T);
            }
        }

        private void InputMarker_ValueChanged(T value)
        {
            OnInputValueChanged(value);
        }
    }
}
