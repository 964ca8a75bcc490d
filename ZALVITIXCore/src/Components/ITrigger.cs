/*
 * An identified trigger that also resolves deferred dependencies. It exposes availability and end
 * flags, an Invoke method, and an event that passes the trigger itself.
 */
namespace ZALVITIX.Core.Components {
    using ZALVITIX.Core.Modules;
    using System;

    public interface ITrigger : IIDIdentified<string>, IDeferredDependencyResolver {
        bool IsAvailable { get; }

        bool IsEnd { get; }

        event Action<ITrigger> OnTriggered;

        void Invoke();
    }
}
