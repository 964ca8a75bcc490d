/*
 * Drives a phone-call overlay with three views: an incoming screen with accept and hang-up
 * buttons, a dialogue view with a single text line, and an option list. StartPhoneCall and
 * ShowChoice receive call-flow components, and the buttons and option entries call back into them,
 * so each step rebinds the hang-up button to the component that is current. SetUIState decides
 * which of the accept button, text line and option list are visible. Showing and hiding go through
 * the CanvasGroup, so the object stays active while hidden.
 */
using System;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovel.Messages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class PhoneModeUIController : MonoBehaviour , IPhoneModeUIDelegate
    {
        private readonly string UnknowNameStr = "未知来电";
        
        private readonly string IncomingStr = "来电中…";

        private readonly string AnsweringStr = "通话中…";

        /// <summary>
        /// Raised on a click over the area wired to _onClickEvent. SetUIState drops every
        /// subscriber whenever the view is not Dialog, so a listener only stays attached while the
        /// dialogue view is up.
        /// </summary>
        public event Action OnClick;
        
        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private OnClickEvent _onClickEvent;
        [SerializeField]
        private Image _avatar;
        [SerializeField]
        private Sprite _defaultAvatar;
        [SerializeField]
        private Text _name;
        [SerializeField]
        private Text _stateLabel;
        
        [SerializeField]
        private Button _acceptBtn;
        [SerializeField]
        private Button _hangUpBtn;

        [SerializeField]
        private GameObject _textMessage;
        [SerializeField]
        private Image _textMessageAvatar;
        [SerializeField]
        private Text _textMessageText;

        [SerializeField]
        private Transform _options;
        private TextOptionUI _prefabOptionText;

        void Awake()
        {
            Hide();
            
            _textMessageAvatar.sprite = null;
            _textMessageText.text = string.Empty;

            _prefabOptionText = GraphicNovel.UI.PrefabManager.GetPrefab<TextOptionUI>("OptionText");
            _onClickEvent.OnClick.AddListener(OnClickToContinue);
        }

        public void StartPhoneCall(PhoneCallStartComponent component)
        {
            Show();
            SetUIState(PhoneModeUIState.Incoming);
                        
            // Accepting goes through the same Choose path as the option list, using the
            // component's pick-up option.
            UnityEngine.Events.UnityAction action = () =>
            {
                component.Choose(component.PickUpOption);
            };
            
            ChangeBtnListener(_acceptBtn, action);
            ChangeBtnListener(_hangUpBtn, component.HangUp);
        }

        public void SetContactInfo(PhoneCallContactInfoComponent component)
        {
            if (component.Character != null)
            {
                SetCaller(component.Character);
            }
            else
            {
                // If the character is not loaded yet, the caller is filled in once CharacterLoaded
                // fires. Until then, the name and avatar keep whatever they held before.
                component.CharacterLoaded += SetCaller;
            }
        }

        void SetCaller(GraphicNovel.Assets.IGraphicNovelCharacter caller)
        {
            // The caller's name is shown only together with an avatar. A caller without one gets
            // the default sprite and the fixed unknown-caller label, even if it has a name.
            if (_avatar != null && caller.Avatar != null)
            {
                _avatar.sprite = caller.Avatar.Sprite;
                _name.text = caller.Name;
            }
            else
            {
                _avatar.sprite = _defaultAvatar;
                _name.text = UnknowNameStr;
            }
        }

        public void ShowDialogueMessage(PhoneCallDialogueMessage message)
        {
            SetUIState(PhoneModeUIState.Dialog);
            // Only the player's lines show an avatar. Other speakers, and lines with no character,
            // show text alone.
            if (message.Character != null && message.Character.IsPlayer)
            {
                _textMessageAvatar.sprite = message.Character.Avatar.Sprite;
                _textMessageAvatar.gameObject.SetActive(true);
            }
            else
            {
                _textMessageAvatar.gameObject.SetActive(false);
            }
            
            _textMessageText.text =  message.Text;
        } 

        public void ShowChoice(PhoneCallChoiceComponent component)
        {
            SetUIState(PhoneModeUIState.Option);
            
            // Destroy takes effect at the end of the frame, so the children stay in place and
            // indexing by i up to the count taken beforehand reaches each old option once.
            int childCount = _options.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Destroy(_options.GetChild(i).gameObject);
            }
            
            foreach (var option in component.Options)
            {
                // Only text options get an entry; other option types in the list are not shown.
                if (option is TextOption textOption)
                {
                    var child = Instantiate(_prefabOptionText.gameObject, _options).GetComponent<TextOptionUI>();
                    
                    child.ShowTextOption(textOption, textOption.IsPremium);
                    // The handler ignores its arguments and chooses the textOption captured for
                    // this entry.
                    child.OptionButtonClicked += (IOption op, TextOptionUI textOptionUI) =>
                    {
                        component.Choose(textOption);
                    };
                }
            }
            
            // Rebinding here makes a hang-up during the choice go to this component rather than
            // the one from StartPhoneCall.
            ChangeBtnListener(_hangUpBtn, component.HangUp);
        }

        public void SetActiveHangerUpper(IHangerUpper hangerUpper)
        {
            ChangeBtnListener(_hangUpBtn, hangerUpper.HangUp);
        }

        public void HidePhoneModeUI()
        {
            Hide();
        }

        void OnClickToContinue(PointerEventData eventData)
        {
            OnClick?.Invoke();
        }

        void ChangeBtnListener(Button btn, UnityEngine.Events.UnityAction action)
        {
            // Clearing first keeps exactly one action on the button. Adding alone would stack the
            // handlers from earlier calls and fire all of them.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(action);
        }

        void RemoveAllBtnListener()
        {
            _acceptBtn.onClick.RemoveAllListeners();
            _hangUpBtn.onClick.RemoveAllListeners();
        }

        void Show()
        {
            _canvasGroup.alpha = 1f;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        }

        void Hide()
        {
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }

        void SetStateLabel(string str)
        {
            _stateLabel.text = str;
        }
        
        void SetUIState(PhoneModeUIState state)
        {
            SetStateLabel(state == PhoneModeUIState.Incoming ? IncomingStr : AnsweringStr);
            _acceptBtn.gameObject.SetActive(state == PhoneModeUIState.Incoming);
            _textMessage.SetActive(state == PhoneModeUIState.Dialog);
            _options.gameObject.SetActive(state == PhoneModeUIState.Option);
            // Leaving dialogue drops all continue-click subscribers, so a click on the incoming or
            // option view reaches no one.
            if (state != PhoneModeUIState.Dialog && OnClick != null)
            {
                OnClick = null;
            }
        }

        private enum PhoneModeUIState
        {
            Incoming,
            Dialog,
            Option
        }
    }
}
