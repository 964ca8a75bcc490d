/*
 * Contract for listening to module components: a check whether a component can be listened to, a
 * query whether it is being listened to, and calls to start and stop.
 */
namespace ZALVITIX.Core.Client {
    using ZALVITIX.Core.Components;

    public interface IModuleComponentListener {
        bool CanListen(IModuleComponent component);
        bool IsListening(IModuleComponent component);
        void StartListening(IModuleComponent component);
        void StopListening(IModuleComponent component);
    }
}
