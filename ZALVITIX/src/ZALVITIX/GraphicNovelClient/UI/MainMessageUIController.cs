using ZALVITIX.GraphicNovel.UI;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// Show message UI with text and buttons
    /// 1. Player dialogue message (green background)
    /// 2. Non player dialogue message (yellow background)
    /// 3. General message (white background)
    /// 4. Tutorial message (blue background)
    /// 5. Offscreen dialogue message (purple background)
    /// </summary>
    public class MainMessageUIController : MonoBehaviour
    {
        #region Inspector fields

        [SerializeField]
        [Header("Transforms")] private Transform _messagePoolContainer = null;
        [SerializeField]
        private Transform _activeMessageContainer = null;

        [SerializeField]
        [Header("Message Labels")] private string _titleTutorial = "Tutorial";
        [SerializeField]
        private string _titleOffscreenDialogue = "???";
        [SerializeField]
        private string _titleNarrative = "...";
        [SerializeField]
        private string _titleInformation = "Information";

        #endregion

        #region Private fields

        // See PreloadMessages - for how these are instantiated.
        // While only one version of each message UI is displayed at a time,
        // each component of this list is a separate game object
        private ITextMessageUI _activeMessage;
        private ITextMessageUI _tutorialMessage;
        private ITextMessageUI _generalMessage;
        private ITextMessageUI _offscreenMessage;

        private DialogueMessageTimerUIWrapper _playerDialogueMessageWrapper;
        private DialogueMessageTimerUIWrapper _npcDialogueMessageWrapper;

        #endregion

        #region Properties

        /// <summary>
        /// Whether the message UI is playing an animation or not
        /// </summary>
        public bool IsPlayingAnimation
        {
            get
            {
                if (_activeMessage == null)
                {
                    return false;
                }

                return _activeMessage.IsPlayingAnimation;
            }
        }

        /// <summary>
        /// Whether text is revealing in the active message
        /// </summary>
        public bool IsRevealingText
        {
            get
            {
                if (_activeMessage == null)
                {
                    return false;
                }

                return _activeMessage.IsRevealingText;
            }
        }

        #endregion

        #region Unity methods

        /// <summary>
        /// Every message UI is created here, before any Show call can run; the Show methods and the
        /// choice/timer setters dereference these fields and would fail if called before Awake.
        /// </summary>
        private void Awake()
        {
            PreloadMessages();
        }

        #endregion


        #region Privates

        /// <summary>
        /// Preloading so that we can do faster animations.
        /// </summary>
        private void PreloadMessages()
        {
            // Loads prefabs
            var dialoguePlayerPrefab = PrefabManager.GetPrefab<TextMessageUI>("MessageDialoguePlayer");
            var dialogueNpcPrefab = PrefabManager.GetPrefab<TextMessageUI>("MessageDialogueNpc");
            var tutorialMessagePrefab = PrefabManager.GetPrefab<TextMessageUI>("MessageTutorial");
            var generalMessagePrefab = PrefabManager.GetPrefab<TextMessageUI>("MessageGeneral");
            // The timed choice prefabs are paired with the dialogue prefabs below, so one wrapper
            // per speaker side can switch between plain dialogue and timed choice.
            var choicePlayerPrefab = PrefabManager.GetPrefab<TextMessageUI>("TimedChoicePlayer");
            var choiceNpcPrefab = PrefabManager.GetPrefab<TextMessageUI>("TimedChoiceNpc");
            var dialogueOffscreenPrefab = PrefabManager.GetPrefab<TextMessageUI>("MessageOffscreen");

            // Instantiates prefabs safely
            _tutorialMessage = InstantiateTextMessageUI(tutorialMessagePrefab);
            _generalMessage = InstantiateTextMessageUI(generalMessagePrefab);
            _offscreenMessage = InstantiateTextMessageUI(dialogueOffscreenPrefab);

            var dialoguePlayerMessage = InstantiateTextMessageUI(dialoguePlayerPrefab);
            var dialogueNonPlayerMessage = InstantiateTextMessageUI(dialogueNpcPrefab);
            var choicePlayerMessage = InstantiateTextMessageUI(choicePlayerPrefab);
            var choiceNcpMessage = InstantiateTextMessageUI(choiceNpcPrefab);

            // Instantiates wrappers
            _playerDialogueMessageWrapper = new DialogueMessageTimerUIWrapper(choicePlayerMessage, dialoguePlayerMessage, _messagePoolContainer);
            // Both wrappers get the pool container so they can park whichever of their two
            // messages is not in use.
            _npcDialogueMessageWrapper = new DialogueMessageTimerUIWrapper(choiceNcpMessage, dialogueNonPlayerMessage, _messagePoolContainer);
        }

        #endregion

        #region Message protocol

        /// <summary>
        /// Show transparent message UI with narrative text
        /// </summary>
        public void ShowNarrativeMessage(string text)
        {
            // Narrative shares the general message object with information messages; only the
            // title differs, so switching between them counts as a title change and re-enables the
            // UI.
            EnableTextMessageUI(_generalMessage, _titleNarrative, text);
        }

        /// <summary>
        /// Show player dialogue message UI (green)
        /// </summary>
        public void ShowPlayerDialogueMessage(string text, string characterName)
        {
            EnableTextMessageUI(_playerDialogueMessageWrapper, characterName, text);
        }

        /// <summary>
        /// Show non player dialogue message UI (yellow)
        /// </summary>
        public void ShowNonPlayerDialogueMessage(string text, string characterName)
        {
            EnableTextMessageUI(_npcDialogueMessageWrapper, characterName, text);
        }

        /// <summary>
        /// Show non player dialogue message UI (purple)
        /// </summary>
        public void ShowOffscreenDialogueMessage(string text, string characterName)
        {
            // A null or empty character name falls back to the inspector title for offscreen
            // dialogue.
            EnableTextMessageUI(
                _offscreenMessage,
                !string.IsNullOrEmpty(characterName) ? characterName : _titleOffscreenDialogue,
                text);
        }

        /// <summary>
        /// Show tutorial message UI (blue)
        /// </summary>
        public void ShowTutorialMessage(string text)
        {
            EnableTextMessageUI(_tutorialMessage, _titleTutorial, text);
        }

        /// <summary>
        /// Show general message UI (white)
        /// </summary>
        public void ShowInformationMessage(string text, string title = null)
        {
            // A null or empty title falls back to the inspector information title.
            EnableTextMessageUI(
                _generalMessage,
                !string.IsNullOrEmpty(title) ? title : _titleInformation,
                text);
        }

        /// <summary>
        /// Disable all message and hide messge UI
        /// </summary>
        public void Hide()
        {
            HideActiveMessage();
        }

        /// <summary>
        /// Choice, timer and timer value are always pushed to both wrappers, so whichever speaker
        /// is active stays in sync.
        /// </summary>
        public void SetChoiceUI(bool enabled)
        {
            _playerDialogueMessageWrapper.SetChoiceUI(enabled);
            _npcDialogueMessageWrapper.SetChoiceUI(enabled);
        }

        public void SetChoiceTimerUiActive(bool active)
        {
            _playerDialogueMessageWrapper.SetTimerActive(active);
            _npcDialogueMessageWrapper.SetTimerActive(active);
        }

        public void SetChoiceTimerValue(float value)
        {
            _playerDialogueMessageWrapper.SetTimerValue(value);
            _npcDialogueMessageWrapper.SetTimerValue(value);
        }

        public void SkipTextAnimation()
        {
            if (_activeMessage != null)
            {
                _activeMessage.SkipTextAnimation();
            }
        }

        #endregion

        #region Privates

        /// <summary>
        /// Empty or null text is treated as a request to hide, so callers can clear the screen by
        /// passing no text.
        /// </summary>
        private void EnableTextMessageUI(ITextMessageUI messageUI, string messageTitle, string messageText)
        {
            if (string.IsNullOrEmpty(messageText))
            {
                HideActiveMessage();
                return;
            }

            // The same UI with the same title is only redrawn in place, so consecutive lines from
            // one speaker do not replay the enable animation.
            if(_activeMessage != null &&
               _activeMessage == messageUI &&
               _activeMessage.MessageTitle == messageTitle)
            {
                _activeMessage.Redraw(messageTitle, messageText);
            }
            else
            {
                // Only one message is ever active: the previous one is disabled and returned to
                // the pool before the new one is parented under the active container.
                HideActiveMessage();
                messageUI.Enable(_activeMessageContainer, messageTitle, messageText);
                _activeMessage = messageUI;
            }
        }

        private void HideActiveMessage()
        {
            if (_activeMessage != null)
            {
                _activeMessage.Disable();
                // Moving the disabled message back under the pool container keeps the active
                // container holding at most one message.
                _activeMessage.SetParentTransform(_messagePoolContainer);
                _activeMessage = null;
            }
        }

        /// <summary>
        /// Instantiate TextMessageUI inside the message pool container
        /// </summary>
        private ITextMessageUI InstantiateTextMessageUI(TextMessageUI prefab)
        {
            // Instances start under the pool container with worldPositionStays false, so they take
            // the pool's local layout.
            var messageUI = Instantiate(prefab, _messagePoolContainer, false);
            return messageUI;
        }

        #endregion
    }
}
