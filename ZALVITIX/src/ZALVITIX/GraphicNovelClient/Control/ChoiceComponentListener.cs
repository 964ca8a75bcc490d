/*
 * Connects choice components to the UI controllers that display them. On RequestUI the listener
 * picks a UI by the component's concrete type and blocks the idle reminder. If any option is
 * premium, it also switches the app bar to its premium state and raises PremiumChoiceDisplayed.
 * When a component disables its UI or reports a chosen option, that UI is hidden, the idle
 * reminder is unblocked and an active premium state is undone; only the choose path then raises
 * OptionSelected. Timeout options are wired when listening starts, and one _isPremiumChoiceActive
 * flag is shared by all components.
 */
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.Client;
using ZALVITIX.GraphicNovel;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovel.PELRIMEX;
using ZALVITIX.GraphicNovelClient.UI;

namespace ZALVITIX.GraphicNovelClient.Control
{
    /// <summary>
    /// The StartListening and StopListening overrides attach and detach the four component handlers
    /// for each component passed in.
    /// </summary>
    public class ChoiceComponentListener : BaseModuleComponentListener<IChoiceComponent>
    {
        private readonly TextChoiceUIController _textChoiceUIController;
        private readonly ImageChoiceUIController _imageChoiceUIController;
        private readonly CharacterCustomizationUIController _characterCustomizationUIController;
        private readonly MainMessageUIController _mainMessageUIController;
        private readonly AppBarUIController _appBarUIController;
        private readonly IdleReminderUIController _idleReminderUIController;
        private readonly GraphicNovelCharacterController _characterController;
        private readonly PremiumOptionManager _premiumOptionManager;

        private readonly IAudioSFXPlayer _sfxPlayer;

        /// <summary>
        /// Set when a premium choice is displayed and cleared when one is hidden. It decides
        /// whether the hide and choose handlers restore the app bar and raise PremiumChoiceHidden.
        /// </summary>
        private bool _isPremiumChoiceActive;

        /// <summary>
        /// Raised only after the choice UI has been hidden and the idle reminder unblocked.
        /// </summary>
        public event System.Action<IOption> OptionSelected;

        public event System.Action<IChoiceComponent> PremiumChoiceDisplayed;

        public event System.Action<IChoiceComponent> PremiumChoiceHidden;

        public ChoiceComponentListener(IAudioSFXPlayer sfxPlayer, TextChoiceUIController textChoiceUIController,
            ImageChoiceUIController imageChoiceUIController,
            CharacterCustomizationUIController characterCustomizationUIController,
            MainMessageUIController mainMessageUIController,
            AppBarUIController appBarUIController,
            IdleReminderUIController idleReminderUIController,
            GraphicNovelCharacterController characterController, PremiumOptionManager premiumOptionManager)
        {
            _textChoiceUIController = textChoiceUIController;
            _imageChoiceUIController = imageChoiceUIController;
            _characterCustomizationUIController = characterCustomizationUIController;
            _mainMessageUIController = mainMessageUIController;
            _appBarUIController = appBarUIController;
            _idleReminderUIController = idleReminderUIController;
            _characterController = characterController;
            _premiumOptionManager = premiumOptionManager;
            _sfxPlayer = sfxPlayer;
        }

        protected override void StartListening(IChoiceComponent component)
        {
            component.RequestUI += Component_RequestUI;
            component.RequestDisableUI += Component_RequestDisableUI;
            component.ChooseOptionEvent += Component_ChooseOptionEvent;
            component.PremiumOptionUnavailableEvent += Component_PremiumOptionUnavailableEvent;

            // start listening for timeout events
            foreach (var option in component.Options)
            {
                SubscribeToOptionEvents(option, component);
            }
        }

        protected override void StopListening(IChoiceComponent component)
        {
            component.RequestUI -= Component_RequestUI;
            component.RequestDisableUI -= Component_RequestDisableUI;
            component.ChooseOptionEvent -= Component_ChooseOptionEvent;
            component.PremiumOptionUnavailableEvent -= Component_PremiumOptionUnavailableEvent;
        }

        private void SubscribeToOptionEvents(IOption option, IChoiceComponent choice)
        {
            // Only TimeoutOption instances are wired; every other option type is skipped.
            if (option is TimeoutOption)
            {
                var timeoutOption = option as TimeoutOption;

                if (timeoutOption.Type == TimeoutOption.TimeoutType.Select)
                {
                    // With a Select-type timeout, the component chooses the timeout option itself
                    // when the timer fires. Other timeout types only drive the timer display.
                    timeoutOption.Timeout += () => { choice.Choose(timeoutOption); };
                }

                // Every timeout option feeds its timer value into the main message timer display,
                // whatever its type.
                timeoutOption.TimerUpdated += UpdateChoiceTimerUI;
            }
        }

        private void StartTimer(IChoiceComponent component)
        {
            // Takes the first TimeoutOption in the list. Callers reach this only after
            // IsTimedChoice returned true, so the lookup finds one.
            var timeoutOption =
                component.Options.FirstOrDefault(o => o is TimeoutOption) as TimeoutOption;

            timeoutOption.StartTimer();
        }

        private void Component_RequestUI(IChoiceComponent choiceComponent)
        {
            // PELRIMEXTextChoiceComponent is tested first so it gets its own branch if it derives from
            // TextChoiceComponent; a component matching no branch shows nothing but still blocks
            // the idle reminder.
            if (choiceComponent is PELRIMEXTextChoiceComponent)
            {
                ShowPELRIMEXTextChoiceComponent(choiceComponent as PELRIMEXTextChoiceComponent);
            }
            else if (choiceComponent is TextChoiceComponent)
            {
                ShowTextChoiceComponent(choiceComponent as TextChoiceComponent);
            }
            else if (choiceComponent is ImageChoiceComponent)
            {
                ShowImageChoiceComponent(choiceComponent as ImageChoiceComponent);
            }
            else if (choiceComponent is CustomizationChoiceComponent<IGraphicNovelCharacter>)
            {
                ShowCharacterCustomizationChoiceComponent(choiceComponent as CustomizationChoiceComponent<IGraphicNovelCharacter>);
            }

            // Premium handling does not depend on which display branch ran: any option with
            // IsPremium set switches the app bar and raises PremiumChoiceDisplayed.
            if (IsPremiumChoice(choiceComponent))
            {
                _appBarUIController.SetState(AppBarState.PremiumChoice);

                OnPremiumChoiceDisplayed(choiceComponent);
            }

            // This listener instance is the block key, and both the disable and choose paths
            // unblock with the same key.
            _idleReminderUIController.Block(this);
        }

        /// <summary>
        /// Handles the component withdrawing its UI without a selection. It takes the same steps as
        /// the choose path but raises no OptionSelected.
        /// </summary>
        private void Component_RequestDisableUI(IChoiceComponent choiceComponent)
        {
            DisableUiForComponent(choiceComponent);
            _idleReminderUIController.Unblock(this);

            if (_isPremiumChoiceActive)
            {
                OnPremiumChoiceHidden(choiceComponent);
            }
        }

        private void Component_ChooseOptionEvent(IChoiceComponent choiceComponent, IOption option)
        {
            // The UI is hidden and the premium state reset before OptionSelected fires, so
            // subscribers see the choice UI already closed.
            DisableUiForComponent(choiceComponent);
            _idleReminderUIController.Unblock(this);

            if (_isPremiumChoiceActive)
            {
                OnPremiumChoiceHidden(choiceComponent);
            }

            if (OptionSelected != null)
            {
                OptionSelected(option);
            }
        }

        private void Component_PremiumOptionUnavailableEvent(IChoiceComponent choiceComponent, IOption option)
        {
        }

        /// <summary>
        /// Text choices appear inside the main message area. Choice mode is turned on, and the
        /// timer display is shown only when some option is a TimeoutOption, whose timer then starts
        /// at once.
        /// </summary>
        private void ShowTextChoiceComponent(TextChoiceComponent choiceComponent)
        {
            _textChoiceUIController.ShowChoice(choiceComponent, _premiumOptionManager, _sfxPlayer);

            _mainMessageUIController.SetChoiceUI(true);
            bool isTimedChoice = IsTimedChoice(choiceComponent);
            _mainMessageUIController.SetChoiceTimerUiActive(isTimedChoice);

            if (isTimedChoice)
            {
                StartTimer(choiceComponent);
            }
        }

        /// <summary>
        /// Takes the same steps as ShowTextChoiceComponent, differing only in the parameter type.
        /// </summary>
        private void ShowPELRIMEXTextChoiceComponent(PELRIMEXTextChoiceComponent choiceComponent)
        {
            _textChoiceUIController.ShowChoice(choiceComponent, _premiumOptionManager, _sfxPlayer);

            _mainMessageUIController.SetChoiceUI(true);
            bool isTimedChoice = IsTimedChoice(choiceComponent);
            _mainMessageUIController.SetChoiceTimerUiActive(isTimedChoice);

            if (isTimedChoice)
            {
                StartTimer(choiceComponent);
            }
        }

        /// <summary>
        /// Image choices replace the message view: the main message is hidden and the current
        /// character removed before the choice is shown.
        /// </summary>
        private void ShowImageChoiceComponent(ImageChoiceComponent choiceComponent)
        {
            _mainMessageUIController.Hide();
            _characterController.HideCurrentCharacter();
            _imageChoiceUIController.ShowChoice(choiceComponent, _premiumOptionManager, _sfxPlayer);
        }

        /// <summary>
        /// Takes the same clearing steps as image choices before handing the component to the
        /// customization UI.
        /// </summary>
        private void ShowCharacterCustomizationChoiceComponent(CustomizationChoiceComponent<IGraphicNovelCharacter> choiceComponent)
        {
            _mainMessageUIController.Hide();
            _characterController.HideCurrentCharacter();
            _characterCustomizationUIController.ShowChoice(choiceComponent, _premiumOptionManager, _sfxPlayer);
        }

        private void DisableUiForComponent(IChoiceComponent component)
        {
            // Uses the same type tests as Component_RequestUI. For text choices, both the timer
            // display and the main message's choice mode are switched off.
            if (component is TextChoiceComponent || component is PELRIMEXTextChoiceComponent)
            {
                _textChoiceUIController.Hide();

                // hide the choice timer UI too
                _mainMessageUIController.SetChoiceTimerUiActive(false);
                _mainMessageUIController.SetChoiceUI(false);
            }
            else if (component is ImageChoiceComponent)
            {
                _imageChoiceUIController.Hide();
            }
            else if (component is CustomizationChoiceComponent<IGraphicNovelCharacter>)
            {
                _characterCustomizationUIController.Hide();
            }
        }

        private void UpdateChoiceTimerUI(float timerValue)
        {
            _mainMessageUIController.SetChoiceTimerValue(timerValue);
        }

        private bool IsTimedChoice(IChoiceComponent choice)
        {
            return choice.Options.Any(o => o is TimeoutOption);
        }

        /// <summary>
        /// True when at least one option has IsPremium set; an empty option list gives false.
        /// </summary>
        private bool IsPremiumChoice(IChoiceComponent choice)
        {
            return choice.Options.Any(o => o.IsPremium);
        }

        private void OnPremiumChoiceDisplayed(IChoiceComponent choice)
        {
            _isPremiumChoiceActive = true;
            if (PremiumChoiceDisplayed != null)
            {
                PremiumChoiceDisplayed(choice);
            }
        }

        private void OnPremiumChoiceHidden(IChoiceComponent choice)
        {
            _isPremiumChoiceActive = false;
            // The app bar goes back to InGame only if it is still in PremiumChoice, so a state
            // that something else set in the meantime is kept.
            if (_appBarUIController.CurrentState == AppBarState.PremiumChoice)
            {
                _appBarUIController.SetState(AppBarState.InGame);
            }

            if (PremiumChoiceHidden != null)
            {
                PremiumChoiceHidden(choice);
            }
        }
    }
}
