/*
 * Tries to handle a message, optionally in reverse, and returns whether it succeeded.
 */
namespace ZALVITIX.Core.Client {
    using ZALVITIX.Core.Messages;

    public interface IMessageHandler {
        bool TryHandleMessage(IMessage message, bool reverse = false);
    }
}
