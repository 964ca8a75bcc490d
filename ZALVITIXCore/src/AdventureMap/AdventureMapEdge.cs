/*
 * A directed connection between two map nodes, named by their IDs, with a fixed path of 2D points
 * and settable reveal and active flags. Both flags start as false.
 */
namespace ZALVITIX.Core.AdventureMap {
    using System.Collections.Generic;
    using UnityEngine;

    public class AdventureMapEdge {

        private List<Vector2> _path;

        public string ID { get; private set; }

        public string OriginAdventureMapNodeID { get; private set; }

        public string DestinationAdventureMapNodeID { get; private set; }

        public IEnumerable<Vector2> Path { get { return _path; } }

        public bool IsRevealed { get; set; }

        public bool IsActive { get; set; }

        public AdventureMapEdge(string id, string originAdventureMapNodeID, string destinationAdventureMapNodeID, IEnumerable<Vector2> path) {
            this.ID = id;
            this.OriginAdventureMapNodeID = originAdventureMapNodeID;
            this.DestinationAdventureMapNodeID = destinationAdventureMapNodeID;
            // The path is copied into a new list, so later changes to the caller's sequence do not
            // reach Path. A null path throws.
            _path = new List<Vector2>(path);
        }
    }
}
