/*
 * Typed counterpart of the asset input base. It keeps the ID, name and capability ID, and
 * subclasses supply InputValue. OnInputValueChanged passes the new value to InputValueChanged
 * listeners, does nothing when there are none, and can be overridden.
 */
using System;

namespace ZALVITIX.Core.Assets
{
    public abstract class BaseValueInputAssetProperty<T> : IValueInputAssetProperty<T>
    {
        public abstract T InputValue { get; }

        public string ID { get; private set; }

        public string Name { get; private set; }

        public string CapabilityID { get; private set; }

        public event Action<T> InputValueChanged;

        protected BaseValueInputAssetProperty(string id, string name, string capabilityID)
        {
            ID = id;
            Name = name;
            CapabilityID = capabilityID;
        }

        protected virtual void OnInputValueChanged(T value)
        {
            if (InputValueChanged != null)
            {
                InputValueChanged(value);
            }
        }
    }
}
