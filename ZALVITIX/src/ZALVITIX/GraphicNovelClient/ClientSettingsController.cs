/*
 * Opens the settings popup through the core UI controller and builds the properties that popup
 * shows: fixed labels, a social-login list, and callbacks that play UI sounds or open external
 * pages. The popup is identified by the window ID "Popups.Settings". Both the showing check and
 * the refresh path compare that ID with the core controller's current popup. Each call to
 * GetWindowProperties builds a new properties object, so a refresh replaces every label and
 * callback rather than patching them.
 */
using System.Collections.Generic;
using UnityEngine;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovelClient.UI;

namespace ZALVITIX.GraphicNovelClient
{
    public class ClientSettingsController
    {
        private const string _termsUrl = "https://novel-portal.example";
        private const string _privacyUrl = "https://novel-portal.example";
        private readonly CoreUIController _coreUIController;
        private readonly AppBarUIController _appBarUIController;
        private readonly IAudioSFXPlayer _sfxPlayer;

        public ClientSettingsController(CoreUIController coreUIController, AppBarUIController appBarUIController,
            IAudioSFXPlayer audioPlayer)
        {
            _coreUIController = coreUIController;
            _appBarUIController = appBarUIController;
            _sfxPlayer = audioPlayer;
        }

        /// <summary>
        /// True only when a popup is current and its WindowID equals "Popups.Settings". With no
        /// current popup the null-conditional yields null, which compares unequal, so the result is
        /// false.
        /// </summary>
        public bool IsSettingsPopupShowing { get { return _coreUIController.CurrentPopup?.WindowID == "Popups.Settings"; } }

        public void OpenSettings()
        {
            // Guarding here keeps the show sound and app bar title change to once per opening,
            // even if OpenSettings is called while the popup is already up.
            if (IsSettingsPopupShowing)
            {
                return;
            }

            _sfxPlayer.Play(AudioConstants.UISounds.Show.Popup);
            _coreUIController.ShowPopup("Popups.Settings", GetWindowProperties());

            _appBarUIController.SetScreenTitle("设置");
        }

        void UpdateStates()
        {
            if (IsSettingsPopupShowing)
            {
                // Pushes a freshly built properties object to the open popup. When another popup
                // or no popup is current, nothing is sent.
                _coreUIController.UpdatePopup("Popups.Settings", GetWindowProperties());
            }
        }

        void OnChangeFacebookLoginStateRequested()
        {
            Debug.Log("Facebook clicked");
            _sfxPlayer.Play(AudioConstants.UISounds.Button.ToggleOn);
        }

        /// <summary>
        /// Shared by the terms and privacy buttons: the positive button sound plays before the URL
        /// is handed to Unity's Application.OpenURL.
        /// </summary>
        void OnClickOpenUrl(string url)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Button.PressPositive);
            Application.OpenURL(url);
        }

        SettingsPopupProperties GetWindowProperties()
        {
            var properties = new SettingsPopupProperties()
            {
                EnabledButtonText = "On",
                DisabledButtonText = "Off",
                NotificationHeadline = "Push Notifications",
                NotificationSubtitle = string.Empty,
                AudioHeadline = "Sound",
                AudioSubtitle = "Effects and music",
                SocialLoginHeadline = "Social Login",
                SocialLoginSettings = GetSocialLoginSettings(),
                HelpSupportHeadline = "Help and Support",
                HelpButtonLabel = "Help",
                TermsButtonLabel = "Terms and Conditions",
                PrivacyButtonLabel = "Privacy Policy",
                OnTermsButtonClicked = () => { OnClickOpenUrl(_termsUrl); },
                OnPrivacyButtonClicked = () => { OnClickOpenUrl(_privacyUrl); },
                OnCanvasButtonClickSound = (bool isEnabled) =>
                {
                    // The popup passes the toggle's new state: true plays ToggleOn and false plays
                    // ToggleOff.
                    _sfxPlayer.Play(
                        isEnabled ? AudioConstants.UISounds.Button.ToggleOn : AudioConstants.UISounds.Button.ToggleOff);
                }
            };
            return properties;
        }

        List<SocialLoginSettingsEntry> GetSocialLoginSettings()
        {
            var settings = new List<SocialLoginSettingsEntry>();
            // The entry starts from the shared connected/disconnected texts, then gets a
            // logged-out state, an empty username, the click handler and its icon.
            var facebookLoginEntry = GetBaseSocialLoginSettingsEntry();
            facebookLoginEntry.IsLoggedIn = false;
            facebookLoginEntry.Username = string.Empty;
            facebookLoginEntry.OnClickLoginButton = OnChangeFacebookLoginStateRequested;
            facebookLoginEntry.Icon = SocialLoginSettingsEntry.IconType.Facebook;
            return settings;
        }

        /// <summary>
        /// Supplies only the status texts common to every social-login entry; callers set the
        /// per-service fields afterwards.
        /// </summary>
        SocialLoginSettingsEntry GetBaseSocialLoginSettingsEntry()
        {
            var entry = new SocialLoginSettingsEntry()
            {
                LoggedInText = "Connected",
                LoggedOutText = "Disconnected"
            };
            return entry;
        }
    }
}
