/*
 * Typed base for listeners that attach to module components of one type T. The public
 * StartListening and StopListening overloads check the type with CanListen and track attached
 * components in a shared list. Only then do they call the typed abstract overloads, so a subclass
 * sees each component start once and stop once per attach.
 */
using ZALVITIX.Core.Components;
using System.Collections.Generic;

namespace ZALVITIX.Core.Client
{
    public abstract class BaseModuleComponentListener<T> : IModuleComponentListener where T : class, IModuleComponent
    {
        protected List<IModuleComponent> _currentlyListeningToComponents;

        protected BaseModuleComponentListener()
        {
            _currentlyListeningToComponents = new List<IModuleComponent>();
        }

        protected abstract void StartListening(T component);
        protected abstract void StopListening(T component);

        public virtual bool CanListen(IModuleComponent component)
        {
            return component is T;
        }

        public virtual bool IsListening(IModuleComponent component)
        {
            return _currentlyListeningToComponents.Contains(component);
        }

        public void StartListening(IModuleComponent component)
        {
            var castedComponent = component as T;
            if (CanListen(component) && !IsListening(component)) {
                // The component is recorded before the subclass hook runs, so IsListening already
                // returns true inside StartListening(T).
                _currentlyListeningToComponents.Add(component);
                StartListening(castedComponent);
            }
        }

        public void StopListening(IModuleComponent component)
        {
            var castedComponent = component as T;
            if (CanListen(component) && IsListening(component)) {
                // Removal happens before the hook, so IsListening already returns false inside
                // StopListening(T).
                _currentlyListeningToComponents.Remove(component);
                StopListening(castedComponent);
            }
        }
    }
}
