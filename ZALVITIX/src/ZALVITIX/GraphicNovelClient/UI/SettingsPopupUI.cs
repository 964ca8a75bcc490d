/*
 * Builds the settings popup from its window properties each time they are updated. It fills the
 * headings, wires the help, terms and privacy links and the two switch buttons, and rebuilds the
 * social-login rows. The sound switch reads and writes the mute state through AudioSettingsUtils
 * and the mixer. The notification switch flips a PushNotificationSettings object made on the first
 * update. After every click both switch labels are redrawn from the stored state.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Audio;
using ZALVITIX.Mobile;
using ZALVITIX.Mobile.PushNotifications;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// Settings popup: sound and push notifications, each switched on and off by its button, one row
    /// per social login, and the help, terms and privacy links. Back navigation closes it.
    /// </summary>
    public class SettingsPopupUI : OverlayWindowBase<SettingsPopupProperties>
    {
        /// <summary>
        /// Mixer parameter name handed to AudioSettingsUtils, together with _audioMixer, on every
        /// sound switch.
        /// </summary>
        private const string _mixerVolumeParameter = "MasterVolume";

        [SerializeField, Header("Sound")]
        private Text _audioHeadlineLabel;
        [SerializeField]
        private Text _audioSubtitleLabel;
        [SerializeField]
        private Button _audioButton;
        [SerializeField]
        private Text _audioButtonLabel;
        [SerializeField]
        private AudioMixer _audioMixer;

        [SerializeField, Header("Notifications")]
        private Text _notificationHeadlineLabel;
        [SerializeField]
        private Text _notificationSubtitleLabel;
        [SerializeField]
        private Button _notificationButton;
        [SerializeField]
        private Text _notificationButtonLabel;

        [SerializeField, Header("Social Login")]
        private Text _socialLoginHeadlineLabel;
        [SerializeField]
        private Transform _socialLoginContainer;
        [SerializeField]
        private SocialLoginSettingsEntryUI _socialLoginEntryPrefab;

        [SerializeField, Header("Help and Support")]
        private Text _helpSupportHeadlineLabel;
        [SerializeField]
        private Button _helpButton;
        [SerializeField]
        private Text _helpButtonLabel;
        [SerializeField]
        private Button _termsButton;
        [SerializeField]
        private Text _termsButtonLabel;
        [SerializeField]
        private Button _privacyButton;
        [SerializeField]
        private Text _privacyButtonLabel;

        /// <summary>
        /// Made on the first properties update and kept afterwards; the notification handler and
        /// UpdateSwitchLabels read it, so they need that update to have run.
        /// </summary>
        private PushNotificationSettings _pushNotificationSettings;
        private readonly List<SocialLoginSettingsEntryUI> _socialLoginEntries = new List<SocialLoginSettingsEntryUI>();

        public override string WindowID { get { return "Popups.Settings"; } }
        public override bool CanUserDismiss { get { return true; } }

        protected override void OnPropertiesUpdated()
        {
            var properties = WindowProperties;
            if (_pushNotificationSettings == null)
            {
                _pushNotificationSettings = new PushNotificationSettings();
            }

            _audioHeadlineLabel.text = properties.AudioHeadline;
            _audioSubtitleLabel.text = properties.AudioSubtitle;
            _notificationHeadlineLabel.text = properties.NotificationHeadline;
            _notificationSubtitleLabel.text = properties.NotificationSubtitle;
            _socialLoginHeadlineLabel.text = properties.SocialLoginHeadline;
            _helpSupportHeadlineLabel.text = properties.HelpSupportHeadline;

            SetLink(_helpButton, _helpButtonLabel, properties.HelpButtonLabel, properties.OnHelpButtonClicked);
            SetLink(_termsButton, _termsButtonLabel, properties.TermsButtonLabel, properties.OnTermsButtonClicked);
            SetLink(_privacyButton, _privacyButtonLabel, properties.PrivacyButtonLabel, properties.OnPrivacyButtonClicked);

            // Removing listeners before adding keeps one handler per button, however many times
            // the properties are updated.
            _audioButton.onClick.RemoveAllListeners();
            _audioButton.onClick.AddListener(OnClickAudioButton);
            _notificationButton.onClick.RemoveAllListeners();
            _notificationButton.onClick.AddListener(OnClickNotificationButton);
            UpdateSwitchLabels();

            ShowSocialLogins(properties.SocialLoginSettings);
        }

        /// <summary>
        /// A link without an action is not shown.
        /// </summary>
        private void SetLink(Button button, Text label, string text, Action onClick)
        {
            label.text = text;
            // Clearing first drops the action of the previous properties, so a later null action
            // leaves the hidden button with no handler.
            button.onClick.RemoveAllListeners();
            button.gameObject.SetActive(onClick != null);
            if (onClick != null)
            {
                button.onClick.AddListener(() => onClick());
            }
        }

        private void ShowSocialLogins(List<SocialLoginSettingsEntry> entries)
        {
            // Rows made for earlier properties are destroyed and forgotten first, so an update
            // never adds to old rows; a null list leaves no rows at all.
            foreach (var entryUI in _socialLoginEntries)
            {
                Destroy(entryUI.gameObject);
            }
            _socialLoginEntries.Clear();

            if (entries == null)
            {
                return;
            }
            foreach (var entry in entries)
            {
                var entryUI = Instantiate(_socialLoginEntryPrefab, _socialLoginContainer);
                entryUI.Init(entry);
                _socialLoginEntries.Add(entryUI);
            }
        }

        private void OnClickAudioButton()
        {
            // Muted now means the click switches the sound on.
            bool isEnabled = AudioSettingsUtils.IsMuted;
            AudioSettingsUtils.SetAudioMuted(!isEnabled, _audioMixer, _mixerVolumeParameter);
            // The callback gets the state the sound is now in: true when this click unmuted it.
            WindowProperties.OnCanvasButtonClickSound?.Invoke(isEnabled);
            UpdateSwitchLabels();
        }

        private void OnClickNotificationButton()
        {
            // isEnabled is the new, inverted setting, and the click-sound callback receives that
            // same value.
            bool isEnabled = !_pushNotificationSettings.PushNotificationsIsOn;
            _pushNotificationSettings.PushNotificationsIsOn = isEnabled;
            WindowProperties.OnCanvasButtonClickSound?.Invoke(isEnabled);
            UpdateSwitchLabels();
        }

        /// <summary>
        /// Each switch shows the state it is in.
        /// </summary>
        private void UpdateSwitchLabels()
        {
            // Both labels are read back from stored state rather than from the click. For example,
            // a click that unmutes makes IsMuted false, so the sound label shows
            // EnabledButtonText.
            _audioButtonLabel.text = AudioSettingsUtils.IsMuted ? WindowProperties.DisabledButtonText : WindowProperties.EnabledButtonText;
            _notificationButtonLabel.text = _pushNotificationSettings.PushNotificationsIsOn ? WindowProperties.EnabledButtonText : WindowProperties.DisabledButtonText;
        }
    }
}
