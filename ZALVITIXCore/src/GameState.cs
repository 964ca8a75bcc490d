/*
 * Container of markers that can reset each resettable marker and pull values in from another set
 * of markers by matching ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core
{
	public class GameState : BaseContainer<IMarker>, IGameState
    {
		public GameState() : base() { }
		public GameState(IEnumerable<IMarker> items) : base(items) { }

		public void Reset()
		{
			foreach (var i in GetAll())
			{
				// Markers that do not implement IResettable, such as AchievementMarker, keep their
				// values.
				if (i is IResettable)
				{
					var gameStateObject = i as IResettable;
					gameStateObject.Reset();
				}
			}
		}

        public void CopyMarkerValues(IEnumerable<IMarker> markers)
        {
            foreach (var m in markers)
            {
                // Markers whose ID is absent here are ignored, and no markers are added.
                if (Contains(m.ID))
                {
                    var thisMarker = Get(m.ID);
                    MarkerUtils.CopyMarkerValue(m, thisMarker);
                }
            }
        }
	}
}
