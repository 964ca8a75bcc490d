/*
 * Holds one adventure map node: identity and layout data fixed in the constructor, plus reveal,
 * activity and reached-checkpoint state that Reset clears. Achievement markers are not stored,
 * only their IDs. Each achievement query resolves those IDs through the supplied lookup delegate
 * and then filters the markers by their boolean Value.
 */
namespace ZALVITIX.Core.AdventureMap {
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AdventureMapNode {

        private List<string> _checkpointIDs;
        private List<string> _nodeIDs;
        private List<string> _achievementMarkerIDs;
        /// <summary>
        /// Turns a marker ID into an AchievementMarker. It is called again on every query, so the
        /// results follow each marker's current state.
        /// </summary>
        Func<string, AchievementMarker> _achievementSource;

        public string ID { get; private set; }

        public string TitleContentID { get; private set; }

        public string IconID { get; private set; }

        public Vector2 Position { get; private set; }

        public IEnumerable<string> CheckpointIDs { get { return _checkpointIDs; } }

        public string ReachedCheckpointID { get; private set; }

        public IEnumerable<string> NodeIDs { get { return _nodeIDs; } }

        public bool IsRevealed { get; set; }

        public bool IsActive { get; set; }

        public bool IsStart { get; private set; }

        public bool IsEnd { get; private set; }

        public bool IsDeadEnd { get; private set; }

        public AdventureMapNode(string id, string titleContentID, string iconID, Vector2 position, bool isStart, bool isEnd, bool isDeadEnd, IEnumerable<string> checkpointIDs, IEnumerable<string> nodeIDs, IEnumerable<string> achievementMarkerIDs, Func<string, AchievementMarker> achievementSource) {
            this.ID = id;
            this.TitleContentID = titleContentID;
            this.IconID = iconID;
            this.Position = position;
            this.IsStart = isStart;
            this.IsEnd = isEnd;
            this.IsDeadEnd = isDeadEnd;

            // Each sequence is copied into a new list, so later changes to the caller's
            // collections do not reach this node. A null sequence throws.
            _checkpointIDs = new List<string>(checkpointIDs);
            _nodeIDs = new List<string>(nodeIDs);
            _achievementMarkerIDs = new List<string>(achievementMarkerIDs);
            _achievementSource = achievementSource;
        }

        /// <summary>
        /// Clears only the playthrough state. IDs, position and the start, end and dead-end flags
        /// keep their constructed values.
        /// </summary>
        public void Reset() {
            this.IsRevealed = false;
            this.IsActive = false;
            this.ReachedCheckpointID = null;
        }


        /// <summary>
        /// A checkpoint ID that is not listed for this node is ignored and the previous value
        /// stays. For example, with checkpoints [c1, c2], calling with c3 after c1 keeps c1.
        /// </summary>
        public void OnReachCheckpoint(string checkpointID) {
            if(_checkpointIDs.Contains(checkpointID)) {
                this.ReachedCheckpointID = checkpointID;
            }
        }

        /// <summary>
        /// A marker counts as unlocked when the lookup returns it, its Value is true and its
        /// UnlockedAtNodeID is one of this node's NodeIDs.
        /// </summary>
        public IEnumerable<AchievementMarker> GetUnlockedAchievements() {
            // The set drops repeats, so two listed IDs that resolve to the same marker yield it
            // only once.
            HashSet<AchievementMarker> achievements = new HashSet<AchievementMarker>();
            foreach(var achievementID in _achievementMarkerIDs) {
                var achievementMarker = _achievementSource(achievementID);
                if(achievementMarker != null && achievementMarker.Value && _nodeIDs.Contains(achievementMarker.UnlockedAtNodeID)) {
                    achievements.Add(achievementMarker);
                }
            }

            return achievements;
        }

        /// <summary>
        /// A marker counts as locked when the lookup returns it and its Value is false. Unlike the
        /// unlocked query, UnlockedAtNodeID is not checked here.
        /// </summary>
        public IEnumerable<AchievementMarker> GetLockedAchievements() {
            HashSet<AchievementMarker> achievements = new HashSet<AchievementMarker>();
            foreach(var achievementID in _achievementMarkerIDs) {
                var achievementMarker = _achievementSource(achievementID);
                if(achievementMarker != null && !achievementMarker.Value) {
                    achievements.Add(achievementMarker);
                }
            }

            return achievements;
        }
    }
}
