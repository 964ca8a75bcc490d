namespace ZALVITIX.Core.AdventureMap {

    using System.Collections.Generic;
    using UnityEngine;

    public class AdventureMapLayoutData {

        private Dictionary<string, Vector2> _nodePositions;
        private Dictionary<string, Vector2[]> _edgePaths;

        public int NRows { get; private set; }

        public int NColumns { get; private set; }

        public AdventureMapLayoutData(int nRows, int nColumns) {
            this.NRows = nRows;
            this.NColumns = nColumns;

            _nodePositions = new Dictionary<string, Vector2>();
            _edgePaths = new Dictionary<string, Vector2[]>();
        }

        /// <summary>
        /// The first position added for an ID wins; later adds with the same ID are ignored without
        /// error. A null ID throws from the dictionary.
        /// </summary>
        public void AddNodePosition(string nodeID, Vector2 position) {
            if(!_nodePositions.ContainsKey(nodeID)) {
                _nodePositions.Add(nodeID, position);
            }
        }

        /// <summary>
        /// Unknown IDs return Vector2.zero, which looks the same as a node placed at the origin.
        /// Use HasNodePosition to tell them apart.
        /// </summary>
        public Vector2 GetNodePosition(string nodeID) {
            if(_nodePositions.ContainsKey(nodeID)) {
                return _nodePositions[nodeID];
            }
            return Vector2.zero;
        }

        public IEnumerable<string> GetAllNodeIDs() {
            return _nodePositions.Keys;
        }

        /// <summary>
        /// Check if layout data contains position for node with given id.
        /// </summary>
        /// <param name="nodeID">ID of desired node.</param>
        /// <returns><c>true</c>, if position for node was found, <c>false</c> otherwise.</returns>
        public bool HasNodePosition(string nodeID) {
            return _nodePositions.ContainsKey(nodeID);
        }

        /// <summary>
        /// The first path for an edge ID wins and later ones are ignored. The array is stored by
        /// reference, so changing it afterwards changes the stored path.
        /// </summary>
        public void AddEdgePath(string edgeID, Vector2[] path) {
            if(!_edgePaths.ContainsKey(edgeID)) {
                _edgePaths.Add(edgeID, path);
            }
        }

        /// <summary>
        /// Unknown IDs return null rather than an empty array, so callers must check before
        /// iterating.
        /// </summary>
        public Vector2[] GetEdgePath(string edgeID) {
            if(_edgePaths.ContainsKey(edgeID)) {
                return _edgePaths[edgeID];
            }
            return null;
        }

        /// <summary>
        /// Check if layout data contains path for edge with given id.
        /// </summary>
        /// <param name="edgeID">ID of desired edge.</param>
        /// <returns><c>true</c>, if path for edge was found, <c>false</c> otherwise.</returns>
        public bool HasEdgePath(string edgeID) {
            return _edgePaths.ContainsKey(edgeID);
        }

        public IEnumerable<string> GetAllEdgeIDs() {
            return _edgePaths.Keys;
        }
    }
}
