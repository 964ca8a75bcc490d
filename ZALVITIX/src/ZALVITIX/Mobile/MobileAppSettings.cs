/*
 * Holds app-wide settings as a Unity ScriptableObject, reached through a lazily built singleton.
 * The singleton loads the "AppSettings" asset from Resources and falls back to a fresh instance
 * with default field values. Whenever an instance is enabled, it applies its vSync and frame-rate
 * fields to QualitySettings and Application, so loading the settings also sets the display. The
 * "Latest" values are plain auto-properties, which Unity does not serialize, so they hold only
 * what is set at run time.
 */
using UnityEngine;

namespace ZALVITIX.Mobile
{
    public class MobileAppSettings : ScriptableObject
    {
        public string ClientBuildNumberLatest { get; set; }
        public string ClientBuildVersionLatest { get; set; }
        public string AssetBuildVersionLatest { get; set; }
        public string GameSparksVersionLatest { get; set; }

        private const string _assetName = "AppSettings";
        private static MobileAppSettings _instance;

        [Header("Gamesparks Settings")] public GameAnalyticsSetting GALive;

        public GameAnalyticsSetting GADevelop;

        [Header("Build Settings")] public string BuildNumber = string.Empty;

        /// <summary>
        /// Comes from the player settings via Application.version, unlike BuildNumber, which is a
        /// serialized field on the asset.
        /// </summary>
        public string BuildVersion
        {
            get { return Application.version; }
        }


        public int GamesparksAPIVersion => 2;

        [Header("Display Settings")][SerializeField]
        private VSync _vSyncCount = VSync.EveryVBlank;

        [SerializeField] private int _targetFramerate = 30;

        #region Nested Classes

        /// <summary>
        /// The member order sets the int cast applied when the settings take effect: Disabled is 0,
        /// EveryVBlank is 1 and EverySecondVBlank is 2, matching the vSyncCount values for off,
        /// every blank and every second blank.
        /// </summary>
        private enum VSync
        {
            Disabled,
            EveryVBlank,
            EverySecondVBlank
        }

        [System.Serializable]
        public class GameAnalyticsSetting
        {
            public string GameKey = string.Empty;
            public string GameSecret = string.Empty;
            public int GameId = -1;
            public string GameName = string.Empty;
        }

        #endregion

        #region Properties

        public static MobileAppSettings Instance
        {
            get
            {
                // ReferenceEquals skips Unity's overloaded null check, so only a reference that
                // was never set triggers a load.
                if (ReferenceEquals(_instance, null))
                {
                    // The "as" cast gives null when no asset has that name or the asset is of
                    // another type, which leads to the fallback below.
                    _instance = Resources.Load(_assetName) as MobileAppSettings;

                    if (ReferenceEquals(_instance, null))
                    {
                        // The fallback exists only in memory and keeps the default fields:
                        // EveryVBlank and 30 frames per second.
                        _instance = CreateInstance<MobileAppSettings>();
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Runs for loaded and created instances alike, so the fallback still applies its defaults.
        /// </summary>
        private void OnEnable()
        {
            SetMobileDisplaySettings();
        }

        #endregion

        #region Setters

        public void SetMobileDisplaySettings()
        {
            QualitySettings.vSyncCount = (int) _vSyncCount;
            Application.targetFrameRate = _targetFramerate;
        }

        #endregion
    }
}
