/*
 * Connects registered component listeners to module lifetime callbacks. When a module starts, each
 * of its components is offered to every listener that can listen to it. When the module ends,
 * those listeners are detached from its components again. Listeners must be registered before a
 * module starts to receive its components, because registering later does not replay modules
 * already running.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Modules;
using System.Collections.Generic;

namespace ZALVITIX.Core.Client
{
    public class GamebookCallbacksListener : IModuleComponentListenerRegistry
    {
        List<IModuleComponentListener> _componentListeners;

        public GamebookCallbacksListener(GamebookCallbacks callbacks)
        {
            _componentListeners = new List<IModuleComponentListener>();

            callbacks.OnStartModule += OnStartModule;
            callbacks.OnEndModule += OnEndModule;
        }

        public void RegisterComponentListener(IModuleComponentListener listener)
        {
            // Duplicates are ignored, so a listener is offered each component at most once per
            // module start.
            if (!_componentListeners.Contains(listener)) {
                _componentListeners.Add(listener);
            }
        }

        private void OnStartModule(IModule module)
        {
            var components = module.Components;
            foreach (var component in components) {
                foreach (var listener in _componentListeners) {
                    if (listener.CanListen(component)) {
                        listener.StartListening(component);
                    }
                }
            }
        }

        private void OnEndModule(IModule module)
        {
            var components = module.Components;
            foreach (var component in components) {
                foreach (var listener in _componentListeners) {
                    // The IsListening check skips components a listener never attached to, such as
                    // those of a module that started before the listener was registered.
                    if (listener.CanListen(component) && listener.IsListening(component)) {
                        listener.StopListening(component);
                    }
                }
            }
        }
    }
}
