/*
 * Compares the local API and client versions with the values a remote backend reports and, when
 * they differ, asks the player to update. UpdateCurrentVersion sends the request asynchronously.
 * The response handler parses the JSON, stores the reported latest values on
 * MobileAppSettings.Instance, derives a State and, unless it is UpToDate, shows a confirmation
 * popup whose confirm action opens the app home page. The stored latest build number is part of
 * the PlayerPrefs key that limits the optional-update prompt, so storing has to happen before
 * prompting.
 */
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.UI;
using ZALVITIX.Core.Utility;
using ZALVITIX.GraphicNovelClient.UI;
using ZALVITIX.Mobile;
using ZALVITIX.Mobile.AdminBackend;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class VersionUpdateController
    {
        public enum State
        {
            UpToDate,
            UpdateAvailable,
            UpdateNeeded,
            EpisodeFormatInvalid,
        }

        private const string AppHomePageUrl = "https://novel-app.example/";

        private readonly CoreUIController _coreUIController;
        private readonly IRemoteApiRequestFactory _requestFactory = new AdminBackendRequestFactory();
        private readonly IRemoteApiRequestSender _requestSender;

        public VersionUpdateController(CoreUIController coreUIController, IRemoteApiRequestSender requestSender)
        {
            _coreUIController = coreUIController;
            _requestSender = requestSender;
        }

        public void UpdateCurrentVersion()
        {
            var req = _requestFactory.CreateUpdateVersionRequest();
            _requestSender.Send(req, HandleUpdateVersionResponse);
        }

        /// <summary>
        /// This is the entry point for callers outside the response flow. It is the only way
        /// EpisodeFormatInvalid reaches the prompt, because the response parsing here never
        /// produces that state.
        /// </summary>
        public void OnVersionOutdated(State versionState)
        {
            PromptApplicationUpdate(versionState);
        }
        
        private void HandleUpdateVersionResponse(IRemoteApiResponse response)
        {
            // A null or failed response is only logged: no setting changes and no popup is shown.
            if (response == null)
            {
                Debug.LogWarning("VersionUpdater: response was null");
                return;
            }
            if (response.HasErrors)
            {
                Debug.LogWarningFormat("VersionUpdater: Response had errors {0}", response.ErrorsJsonString);
                return;
            }
            var state = UpdateVersionInformationFromResponseJson(response.JsonString);
            if (state != State.UpToDate)
            {
                OnVersionOutdated(state);
            }
        }

        private void PromptApplicationUpdate(State versionState)
        {
            // An optional update is prompted only once per latest build. With
            // ClientBuildNumberLatest "120" the flag key is "120-updateRequested", and a newer
            // reported build gets a fresh key. The flag is written for every state, but only
            // UpdateAvailable checks it, so the forced and episode-format prompts repeat on every
            // call.
            if (versionState == State.UpdateAvailable && PlayerPrefs.GetInt(MobileAppSettings.Instance.ClientBuildNumberLatest + "-updateRequested", 0) == 1)
            {
                return;
            }
            PlayerPrefs.SetInt(MobileAppSettings.Instance.ClientBuildNumberLatest + "-updateRequested", 1);
            if (versionState == State.UpdateAvailable)
            {
                _coreUIController.ShowPopup("Popups.ConfirmationDialog", new ConfirmationDialogPopupProperties
                {
                    HeadlineText = "New version available",
                    DialogText = "Would you like to install the current version?",
                    ConfirmButtonText = "OK",
                    CancelButtonText = "cancel",
                    OnClickConfirmButton = OpenAppStore,
                    CanBeDismissed = true,
                });
            } else if (versionState == State.UpdateNeeded)
            {
                // Forced update: this popup has no cancel text and CanBeDismissed is false, unlike
                // the other two states.
                _coreUIController.ShowPopup("Popups.ConfirmationDialog", new ConfirmationDialogPopupProperties
                {
                    HeadlineText = "New version available",
                    DialogText = "Your version is not up-to-date",
                    ConfirmButtonText = "Update",
                    OnClickConfirmButton = OpenAppStore,
                    CanBeDismissed = false,
                });
            } else if (versionState == State.EpisodeFormatInvalid)
            {
                _coreUIController.ShowPopup("Popups.ConfirmationDialog", new ConfirmationDialogPopupProperties
                {
                    HeadlineText = "New book version",
                    DialogText = "To play this book you need an updated version. Would you like to update?",
                    ConfirmButtonText = "Update",
                    OnClickConfirmButton = OpenAppStore,
                    CanBeDismissed = true,
                });
            }
        }

        private void OpenAppStore()
        {
            Application.OpenURL(AppHomePageUrl);
        }

        private State UpdateVersionInformationFromResponseJson(string jsonString)
        {
            var json = JToken.Parse(jsonString);
            // The GS_* and CL_build values are integers that may be absent or the string
            // "undefined". CL_version and GB_episodeVersion are read as plain strings.
            var apiVersion = ReadIntFromJson(json, "GS_version");
            var minApiVersion = ReadIntFromJson(json, "GS_minSupportedVersion");
            var clientVersion = json.Value<string>("CL_version");
            var clientBuild = ReadIntFromJson(json, "CL_build");
            var episodeVersion = json.Value<string>("GB_episodeVersion");

            return UpdateVersionInformation(apiVersion, minApiVersion, clientBuild, clientVersion, episodeVersion);
        }

        private State UpdateVersionInformation(int? apiVersion, int? minApiVersion, int? clientBuild, string clientVersion, string episodeVersion)
        {
            // Each reported value overwrites the stored latest value only when it is present. An
            // absent or empty value, or a whitespace-only episode version, leaves the previous
            // value in place.
            if (clientBuild != null)
            {
                MobileAppSettings.Instance.ClientBuildNumberLatest = clientBuild.Value.ToString();
            }
            if (apiVersion != null)
            {
                MobileAppSettings.Instance.GameSparksVersionLatest = apiVersion.Value.ToString();
            }
            if (!string.IsNullOrWhiteSpace(episodeVersion))
            {
                MobileAppSettings.Instance.AssetBuildVersionLatest = episodeVersion;
            }
            
            if (!string.IsNullOrEmpty(clientVersion))
            {
                MobileAppSettings.Instance.ClientBuildVersionLatest = clientVersion;
            }

            // The checks run in priority order. A local API version below the minimum forces an
            // update. Otherwise any API version difference, even when the local one is newer, or a
            // different client version string gives an optional update. Examples: local 5 with
            // minimum 6 gives UpdateNeeded; local 5, minimum 4 and reported 6 gives
            // UpdateAvailable; equal API versions but client "1.2" against local "1.1" also gives
            // UpdateAvailable.
            if (minApiVersion != null && MobileAppSettings.Instance.GamesparksAPIVersion < minApiVersion)
            {
                return State.UpdateNeeded;
            }

            if (apiVersion != null && MobileAppSettings.Instance.GamesparksAPIVersion != apiVersion)
            {
                return State.UpdateAvailable;
            }

            if (!string.IsNullOrEmpty(clientVersion) && MobileAppSettings.Instance.BuildVersion != clientVersion)
            {
                return State.UpdateAvailable;
            }
            return State.UpToDate;
        }

        private int? ReadIntFromJson(JToken json, string key)
        {
            // A literal "undefined" and a missing key both yield null, and a null value skips the
            // matching check in UpdateVersionInformation.
            return json.Value<string>(key) == "undefined" ? (int?) null : json.Value<int?>(key);
        }
    }
}
