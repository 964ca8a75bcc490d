/*
 * Accepts module component listeners for registration, its only operation.
 */
namespace ZALVITIX.Core.Client {
    public interface IModuleComponentListenerRegistry {
        void RegisterComponentListener(IModuleComponentListener listener);
    }
}
