/*
 * Shows story text messages in the main message UI and notifications in the notification UI, each
 * with its own sound. Dialogue picks the speaker name and the player or non-player layout, and
 * sets the alignment of the text choices to match. Blocking text messages also start the idle
 * reminder's timer.
 */
using UnityEngine;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovelClient.UI;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class TextMessageHandler : TextMessageHandlerBase
    {
        private readonly MainMessageUIController _mainMessageUIController;
        private readonly NotificationMessageUIController _notificationMessageUIController;
        private readonly TextChoiceUIController _textChoiceUIController;
        private readonly IdleReminderUIController _idleReminderUIController;
        private readonly IAudioSFXPlayer _sfxPlayer;

        
        public TextMessageHandler(IAudioSFXPlayer sfxPlayer, 
        MainMessageUIController mainMessageUIController, 
        NotificationMessageUIController notificationMessageUIController,
        TextChoiceUIController textChoiceUIController, 
        IdleReminderUIController idleReminderUIController)
        {
            _sfxPlayer = sfxPlayer;
            _mainMessageUIController = mainMessageUIController;
            _notificationMessageUIController = notificationMessageUIController;
            _textChoiceUIController = textChoiceUIController;
            _idleReminderUIController = idleReminderUIController;
        }

        protected override void HandleNarrativeMessage(NarrativeMessage message)
        {
            // Narrative text is shown without a sound, unlike every other message type here.
            _mainMessageUIController.ShowNarrativeMessage(message.Text);
        }

        protected override void HandleDialogueMessage(DialogueMessage message)
        {
            // With no character, the name stays null and the line is treated as a non-player line.
            string speakerName = null;
            bool isPlayer = false;
            if (message.Character != null)
            {
                speakerName = message.Character.Name;
                isPlayer = message.Character.IsPlayer;
            }

            // A non-empty OverrideName replaces the character's name, and an empty one keeps it.
            // Example: character "A" with OverrideName "" shows "A"; with OverrideName "B" it
            // shows "B".
            if (!string.IsNullOrEmpty(message.OverrideName))
            {
                speakerName = message.OverrideName;
            }

            if (isPlayer)
            {
                // Off-screen lines use the same call for the player and for others, and they leave
                // the choice alignment unchanged.
                if (message.IsOffScreen)
                {
                    _sfxPlayer.Play(AudioConstants.UISounds.Show.Message);
                    _mainMessageUIController.ShowOffscreenDialogueMessage(message.Text, speakerName);
                }
                else
                {
                    _sfxPlayer.Play(AudioConstants.UISounds.Show.Message);
                    _mainMessageUIController.ShowPlayerDialogueMessage(message.Text, speakerName);
                    // Player lines put the following text choices at the upper left; non-player
                    // lines put them at the upper right.
                    _textChoiceUIController.SetAlignment(TextAnchor.UpperLeft);
                }
            }
            else
            {
                if (message.IsOffScreen)
                {
                    _sfxPlayer.Play(AudioConstants.UISounds.Show.Message);
                    _mainMessageUIController.ShowOffscreenDialogueMessage(message.Text, speakerName);
                }
                else
                {
                    _sfxPlayer.Play(AudioConstants.UISounds.Show.Message);
                    _mainMessageUIController.ShowNonPlayerDialogueMessage(message.Text, speakerName);
                    _textChoiceUIController.SetAlignment(TextAnchor.UpperRight);
                }
            }
        }

        protected override void HandleTutorialMessage(TutorialMessage message)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Show.TutorialMessage);
            _mainMessageUIController.ShowTutorialMessage(message.Text);
        }

        protected override void HandleInfoMessage(InfoMessage message)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Show.Notification);
            // Info messages show text and title in the main message UI, while notification
            // messages go to the separate notification UI. Both play the notification sound.
            _mainMessageUIController.ShowInformationMessage(message.Text, message.Title);
        }
        
        protected override void HandleNotificationMessage(NotificationMessage message)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Show.Notification);
            _notificationMessageUIController.ShowNotificationMessage(message.Text, message.Title);
        }
        
        /// <summary>
        /// A text message that waits for the player starts the idle countdown of the reminder.
        /// </summary>
        protected override void ShowIdleReminderForMessage(IMessage message)
        {
            // Non-text messages and text messages that do not block leave the timer untouched.
            if (message is TextMessage && message.IsBlockingMessage)
            {
                _idleReminderUIController.StartIdleTimer();
            }
        }
        
    }
}
