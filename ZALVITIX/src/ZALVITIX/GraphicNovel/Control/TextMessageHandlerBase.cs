using ZALVITIX.Core.Client;
using ZALVITIX.Core.Messages;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{
    /// <summary>
    /// An abstract class to handle messages which should be shown within the combined HUD in the graphic novel mode (eg. narrative, dialogue, ...)
    /// 
    /// It is not named TextMenuController as not all messages handled by this class will use a TextMenu.
    /// </summary>
    public abstract class TextMessageHandlerBase : IMessageHandler
    {

        #region IMessageHandler Implementation

        /// <summary>
        /// Exactly one subclass hook runs for the five message types it knows. The idle reminder
        /// hook runs for every message, including ones that are not handled.
        /// </summary>
        public bool TryHandleMessage(IMessage message, bool reverse = false)
        {
            var didHandleMessage = false;

            if (message is NarrativeMessage)
            {
                this.HandleNarrativeMessage(message as NarrativeMessage);
                didHandleMessage = true;
            }
            else if (message is DialogueMessage)
            {
                this.HandleDialogueMessage(message as DialogueMessage);
                didHandleMessage = true;
            }
            else if (message is TutorialMessage)
            {
                this.HandleTutorialMessage(message as TutorialMessage);
                didHandleMessage = true;
            }
            else if (message is InfoMessage)
            {
                this.HandleInfoMessage(message as InfoMessage);
                didHandleMessage = true;
            }
            else if (message is NotificationMessage)
            {
                this.HandleNotificationMessage(message as NotificationMessage);
                didHandleMessage = true;
            }

            // Common
            this.ShowIdleReminderForMessage(message);

            return didHandleMessage;
        }

        protected abstract void HandleNarrativeMessage(NarrativeMessage message);
        protected abstract void HandleDialogueMessage(DialogueMessage message);
        protected abstract void HandleTutorialMessage(TutorialMessage message);
        protected abstract void HandleInfoMessage(InfoMessage message);
        protected abstract void HandleNotificationMessage(NotificationMessage message);
        protected abstract void ShowIdleReminderForMessage(IMessage message);

        #endregion
        
    }
}
