using ZALVITIX.Core.Client;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using UnityEngine;

namespace ZALVITIX.Core.SaveState
{
    /// <summary>
    /// Stores one JSON save state per episode in VersionedPlayerPrefs, under the prefix plus "/"
    /// plus the episode ID. Every write or clear is followed by Save.
    /// </summary>
    public class EpisodeSaveStateController
    {
        private const string _episodePlayerPrefsKeyPrefix = "ZALVITIX.Core.SaveState.EpisodeSaveStateController.EpisodeSaveState";
        private readonly IJsonDeserializer<ISaveStateItem> _deserializer;
        private readonly IJsonWriter _serializer;

        /// <summary>
        /// Constructs a new save state controller.
        /// </summary>
        /// <param name="deserializer">Utility that allows to read a save state from Json.</param>
        /// <param name="serializer">Utility that allows to write a save state to Json.</param>
        public EpisodeSaveStateController(IJsonDeserializer<ISaveStateItem> deserializer, IJsonWriter serializer)
        {
            _deserializer = deserializer;
            _serializer = serializer;
        }
        private const int _episodeSaveStateVersion = 1;
        /// <summary>
        /// Saves the scene save state.
        /// </summary>
        /// <param name="episodeSaveState">Serializable data</param>
        /// <param name="episodeID">The scene's unique identifier</param>
        public void SaveCurrentEpisodeState(ISaveStateItem episodeSaveState, string episodeID)
        {
            // Each save overwrites the whole entry, so an episode has a single save slot.
            JToken token = _serializer.ToJson(episodeSaveState);
            WriteSaveStateJson(token.ToString(), episodeID);
        }

        /// <summary>
        /// Returns saved save state data for this episode.
        /// </summary>
        /// <param name="episodeID">The scene's unique ID</param>
        /// <returns>The persistent state of the episode, or null if not found.</returns>

        public ISaveStateItem GetSaveStateForEpisode(string episodeID)
        {
            var jsonString = ReadSaveStateJson(episodeID);
            // An empty or null string logs an error and yields null.
            if (!string.IsNullOrEmpty(jsonString))
            {
                return _deserializer.FromJson(JToken.Parse(jsonString));
            }
            else
            {
                Debug.LogError($"Invalid save state for episode: {episodeID}");
            }
            return null;
        }

        /// <summary>
        /// Returns true if a save game state is available for the given episode.
        /// </summary>
        /// <param name="episodeID">The episode's unique ID</param>
        public bool HasSaveStateForEpisode(string episodeID)
        {
            // Only checks that the key exists, so this can return true for an entry that
            // GetSaveStateForEpisode treats as invalid.
            return VersionedPlayerPrefs.HasKey(GetPlayerPrefsKeyForEpisode(episodeID));
        }

        /// <summary>
        /// Removes the saved save state for the given episode.
        /// </summary>
        /// <param name="episodeID">The episode's unique ID</param>
        public void ClearSaveStateForEpisode(string episodeID)
        {
            VersionedPlayerPrefs.DeleteKey(GetPlayerPrefsKeyForEpisode(episodeID));
            VersionedPlayerPrefs.Save();
        }

        private string GetPlayerPrefsKeyForEpisode(string episodeID)
        {
            // For example, episode "ep1" gives the prefix followed by "/ep1". A null ID becomes an
            // empty string, giving the prefix with a trailing slash.
            return _episodePlayerPrefsKeyPrefix + "/" + episodeID;
        }

        /// <summary>
        /// Writes the save state json string via VersionedPlayerPrefs.
        /// </summary>
        /// <param name="jsonString">The save state as a string which gets written via VersionedPlayerPrefs.</param>
        private void WriteSaveStateJson(string jsonString, string episodeID)
        {
            VersionedPlayerPrefs.SetString(GetPlayerPrefsKeyForEpisode(episodeID), jsonString);
            VersionedPlayerPrefs.Save();
        }

        /// <summary>
        /// Reads the json string for the save state via VersionedPlayerPrefs.
        /// </summary>
        /// <returns>The json string saved in VersionedPlayerPrefs.</returns>
        private string ReadSaveStateJson(string episodeID)
        {
            return VersionedPlayerPrefs.GetString(GetPlayerPrefsKeyForEpisode(episodeID));
        }
    }
}
