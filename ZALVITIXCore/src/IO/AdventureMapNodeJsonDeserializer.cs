using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Json.Linq;

using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// A <c>IJsonDeserializer`2</c> implementation for deserializing adventure map node JSON string(s) into <c>AdventureMapNode</c> instance(s).
    /// </summary>
    public class AdventureMapNodeJsonDeserializer : IJsonDeserializer<AdventureMapNode, string>
    {
        /// <summary>
        /// (Private) Function that returns achievement marker instance for the given achievement marker ID.
        /// </summary>
        private Func<string, AchievementMarker> _achievementSource;
        /// <summary>
        /// (Private) Adventure map layout data to override the algorithmically calculated data from the subroutines.
        /// </summary>
        private AdventureMapLayoutData _layoutOverrideData;


        /// <summary>
        /// Construct an instance of the AdventureMapNodeJsonDeserializer
        /// </summary>
        /// <param name="layoutOverrideData">Adventure map layout data to override the algorithmically calculated data.</param>
        /// <param name="achievementSource">Function that returns achievement marker for the given achievement marker ID.</param>
        public AdventureMapNodeJsonDeserializer(
            AdventureMapLayoutData layoutOverrideData, Func<string, AchievementMarker> achievementSource)
        {
            _layoutOverrideData = layoutOverrideData;
            _achievementSource = achievementSource;
        }


        #region Implementation: IJsonDeserializer
        /// <summary>
        /// Deserialize the given JSON object into an adventure map node instance.
        /// </summary>
        /// <param name="json">The JSON object to be process.</param>
        /// <param name="initialNodeID">The initial adventure map node ID.</param>
        /// <returns>An <c>AdventureMapNode</c> instance.</returns>
        public AdventureMapNode FromJson(JToken json, string initialNodeID)
        {
            // Retrieve JSON data:
            string nodeID = json.Value<string>("id");
            // The title is kept as a content ID, not resolved to text here.
            string title = json.Value<string>("titleContentId");
            string icon = json.Value<string>("iconId");
            JObject rawPosition = json.Value<JObject>("position");
            // The JSON position is always read first, so "position" must be present even when the
            // override replaces it.
            Vector2 position = new Vector2(
                rawPosition.Value<float>("x"),
                rawPosition.Value<float>("y"));
            if (_layoutOverrideData != null && _layoutOverrideData.HasNodePosition(nodeID))
            {
                // Load position data from layout override data object:
                position = _layoutOverrideData.GetNodePosition(nodeID);
            }
            // Matching the initial ID is a plain string comparison; if no node matches, no node is
            // marked initial.
            bool isInitial = (nodeID == initialNodeID);
            // Value<bool> needs these fields present; they are not defaulted here.
            bool isEnd = json.Value<bool>("isEnd");
            bool isDeadEnd = json.Value<bool>("isDeadEnd");


            // Each ID array must be present, since its Count is read to size the list before it is
            // filled.
            JArray rawCheckpointIDs = json.Value<JArray>("checkpointPelrimex");
            List<string> checkpointIDs = new List<string>(rawCheckpointIDs.Count);
            // Process checkpoints:
            foreach (JToken checkpointID in rawCheckpointIDs)
                checkpointIDs.Add(checkpointID.Value<string>());

            // The edge IDs of a node are read from the "nodePelrimex" key.
            JArray rawEdgeIDs = json.Value<JArray>("nodePelrimex");
            List<string> edgeIDs = new List<string>(rawEdgeIDs.Count);
            // Process edges:
            foreach (JToken edgeID in rawEdgeIDs)
                edgeIDs.Add(edgeID.Value<string>());


            // Achievement IDs are stored as they stand, and the achievement lookup is handed to
            // the node, so markers are resolved there rather than here.
            JArray rawAchievementMarkerIDs = json.Value<JArray>("achievementMarkerPelrimex");
            List<string> achievementIDs = new List<string>(rawAchievementMarkerIDs.Count);
            foreach (JToken achievementID in rawAchievementMarkerIDs)
                achievementIDs.Add(achievementID.Value<string>());


            // Return the proper instance:
            return new AdventureMapNode(nodeID,
                title, icon, position,
                isInitial, isEnd, isDeadEnd,
                checkpointIDs, edgeIDs, achievementIDs, _achievementSource);
        }
        #endregion
    }
}
