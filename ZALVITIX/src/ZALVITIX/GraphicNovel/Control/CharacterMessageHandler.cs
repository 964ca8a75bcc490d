/*
 * Keeps the on-screen character in step with each message. Any message that is not a dialogue
 * message hides the current character and is reported as unhandled. An off-screen dialogue line
 * hides the character but counts as handled. A dialogue line spoken by a graphic-novel character
 * sets its emotion, if one is given, and then shows and focuses that character.
 */
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Control;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{
    public class CharacterMessageHandler : IMessageHandler
    {
        public CharacterMessageHandler(GraphicNovelCharacterController characterController, ICharacterFocuser characterFocuser)
        {
            _characterController = characterController;
            _characterFocuser = characterFocuser;

        }

        #region IMessageHandler Implementation

        public bool TryHandleMessage(IMessage message, bool reverse = false)
        {

            if (!(message is DialogueMessage))
            {
                _characterController.HideCurrentCharacter();
                return false;
            }

            var dialogueMessage = message as DialogueMessage;

            if (dialogueMessage.IsOffScreen)
            {
                _characterController.HideCurrentCharacter();
                return true;
            }

            if (dialogueMessage.Character is IGraphicNovelCharacter)
            {
                var graphicNovelChar = dialogueMessage.Character as IGraphicNovelCharacter;
                // The emotion is set before ShowCharacter, so the character appears with it. An
                // empty or null ID keeps whatever emotion the character already has.
                if (! string.IsNullOrEmpty(dialogueMessage.EmotionAssetPropertyID))
                {
                    graphicNovelChar.SetEmotion(dialogueMessage.EmotionAssetPropertyID);
                }

                _characterController.ShowCharacter(graphicNovelChar);
                _characterFocuser.FocusCharacter(graphicNovelChar);

                return true;
            }

            // A dialogue message whose character is of another type is logged and left unhandled,
            // and the previous character stays shown.
            Debug.LogError(GetType() + " requires a " + typeof(DialogueMessage) + " with character of type " + typeof(IGraphicNovelCharacter));
            return false;
        }
        #endregion

        #region Fields

        private GraphicNovelCharacterController _characterController;
        private ICharacterFocuser _characterFocuser;

        #endregion
    }
}
