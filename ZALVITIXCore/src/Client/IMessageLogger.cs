/*
 * Contract for recording one message passed to LogMessage.
 */
namespace ZALVITIX.Core.Client {
    using ZALVITIX.Core.Messages;

    public interface IMessageLogger {
        void LogMessage(IMessage message);
    }
}
