/*
 * Shows messenger-style messages according to their runtime type. Dialogue, image and narrative
 * messages play the message sound and go to the matching method of the instant-message UI.
 * Notification messages play the notification sound and go to the notification UI with their text
 * and title. Messages of any other type are neither shown nor sounded.
 */
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Client;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.Messages;
using ZALVITIX.GraphicNovelClient.UI;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class InstantMessageHandler : IMessageHandler
    {
        private readonly InstantMessageUIController _instantMessageUIController;
        private readonly IAudioSFXPlayer _sfxPlayer;
        private readonly NotificationMessageUIController _notificationMessageUIController;

        
        public InstantMessageHandler(IAudioSFXPlayer sfxPlayer, InstantMessageUIController instantMessageUIController, NotificationMessageUIController notificationMessageUIController)
        {
            _sfxPlayer = sfxPlayer;
            _instantMessageUIController = instantMessageUIController;
            _notificationMessageUIController = notificationMessageUIController;
        }
        
        
        /// <summary>
        /// Fits InstantMessageController.RegisterMessageHandler, whose ShowMessage offers each
        /// displayed message to every registered handler.
        /// </summary>
        public bool TryHandleMessage(IMessage message, bool reverse = false)
        {
            bool messageWasHandled = false;

            // The type tests run in this order, and only the first match is handled.
            if (message is MessengerDialogueMessage)
            {
                HandleDialogueMessage(message as MessengerDialogueMessage);
            }
            else if (message is MessengerImageMessage)
            {
                HandleImageMessage(message as MessengerImageMessage);
            }
            else if (message is MessengerNarrativeMessage)
            {
                HandleNarrativeMessage(message as MessengerNarrativeMessage);
            }
            else if (message is MessengerNotificationMessage)
            {
                HandleNotificationMessage(message as MessengerNotificationMessage);
            }
            
            return messageWasHandled;
        }

        void HandleImageMessage(MessengerImageMessage message)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Show.Message);
            _instantMessageUIController.ShowImageMessage(message);
        }

        void HandleDialogueMessage(MessengerDialogueMessage message)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Show.Message);
            _instantMessageUIController.ShowTextMessage(message);
        }

        void HandleNarrativeMessage(MessengerNarrativeMessage message)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Show.Message);
            _instantMessageUIController.ShowNarrativeMessage(message);
        }

        void HandleNotificationMessage(MessengerNotificationMessage message)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Show.Notification);
            // Notifications use the shared notification UI rather than the instant-message screen.
            _notificationMessageUIController.ShowNotificationMessage(message.Text, message.Title);
        }
    }
}
