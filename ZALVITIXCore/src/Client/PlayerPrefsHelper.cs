/*
 * Wipes every PlayerPrefs entry directly through Unity, including the version key
 * VersionedPlayerPrefs relies on, without its initialization check, and logs that it did so.
 */
using ZALVITIX.Core.Client;
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public class PlayerPrefsHelper
    {
        public static void ClearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
            Debug.Log("Cleared Player Prefs");
        }
    }
}
