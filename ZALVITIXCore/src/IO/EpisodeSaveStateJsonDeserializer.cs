/*
 * Rebuilds an episode save state from JSON. The saved entity ID and current node ID are read
 * directly. The markers array, component states array and asset states array are each handed item
 * by item to the matching injected deserializer. Items that a deserializer returns as null are
 * dropped, so a resulting list can be shorter than its array. All three arrays must be present,
 * because each one's Count is read before iteration.
 */
using System.Collections.Generic;

using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.SaveState;

using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.IO
{
	public class EpisodeSaveStateJsonDeserializer : IJsonDeserializer<ISaveStateItem>
	{
		public EpisodeSaveStateJsonDeserializer(IJsonDeserializer<ISaveStateItem> componentSaveStateDeserializer, IJsonDeserializer<ISaveStateItem> assetSaveStateDeserializer, IJsonDeserializer<IMarker> markerDeserializer)
		{
			_componentSaveStateDeserializer = componentSaveStateDeserializer;
			_assetSaveStateDeserializer = assetSaveStateDeserializer;
			_markerDeserializer = markerDeserializer;
		}

		public ISaveStateItem FromJson(JToken json)
		{
			var savedEntityID = json.Value<string>("savedEntityId");
			var currentNodeID = json.Value<string>("currentNodeId");

			var serializedMarkers = json.Value<JArray>("markers");

			// The capacity matches the array length. For a three-item array where one item
			// deserializes to null, the list ends with two markers.
			var markers = new List<IMarker>(serializedMarkers.Count);
			foreach (var item in serializedMarkers)
			{
				var marker = _markerDeserializer.FromJson(item);
				if (marker != null)
				{
					markers.Add(marker);
				}
			}

			var serializedComponentStates = json.Value<JArray>("currentComponentSaveStates");

			var currentComponentSaveStates = new List<ISaveStateItem>(serializedComponentStates.Count);
			foreach (var item in serializedComponentStates)
			{
				var state = _componentSaveStateDeserializer.FromJson(item);
				if (state != null)
				{
					currentComponentSaveStates.Add(state);
				}
			}

			var serializedAssetStates = json.Value<JArray>("activeAssetSaveStates");

			var activeAssetSaveStates = new List<ISaveStateItem>(serializedAssetStates.Count);
			foreach (var item in serializedAssetStates)
			{
				var state = _assetSaveStateDeserializer.FromJson(item);
				if (state != null)
				{
					activeAssetSaveStates.Add(state);
				}
			}

			// Component states and asset states come from two different deserializers, even though
			// both lists hold ISaveStateItem.
			return new EpisodeSaveState
			{
				SavedEntityID = savedEntityID,
				CurrentNodeID = currentNodeID,
				CurrentComponentSaveStates = currentComponentSaveStates,
				Markers = markers,
				ActiveAssetSaveStates = activeAssetSaveStates
			};
		}

		private readonly IJsonDeserializer<ISaveStateItem> _componentSaveStateDeserializer;
		private readonly IJsonDeserializer<ISaveStateItem> _assetSaveStateDeserializer;
		private readonly IJsonDeserializer<IMarker> _markerDeserializer;
	}
}
