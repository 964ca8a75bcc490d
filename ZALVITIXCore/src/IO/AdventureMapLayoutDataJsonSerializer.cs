/*
 * Flattens an adventure map layout into JSON with three parts: a dimensions object holding the row
 * and column counts, an array of node entries that each pair an ID with its x/y position, and an
 * array of edge entries that each pair an ID with its ordered list of x/y path points.
 */
using ZALVITIX.Core.AdventureMap;

using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	/// <summary>
	/// Serializes an adventure map layout data instance to a JSON
	/// </summary>
	public class AdventureMapLayoutDataJsonSerializer : BaseJsonSerializer<AdventureMapLayoutData>
	{
		protected override void WriteJson(AdventureMapLayoutData instance, JObject json, IJsonWriter jsonWriter = null)
		{
			var dimensions = new JObject()
			{
				{ "rows", instance.NRows },
				{ "columns", instance.NColumns }
			};

			json.Add("dimensions", dimensions);

			var nodeLayout = new JArray();

			// Node entries follow the order that GetAllNodeIDs returns, and each ID is used again
			// to look up its position.
			foreach (var nodeID in instance.GetAllNodeIDs())
			{
				var position = instance.GetNodePosition(nodeID);

				var positionJson = new JObject()
				{
					{ "x", position.x },
					{ "y", position.y }
				};

				var nodeJson = new JObject()
				{
					{ "id", nodeID },
					{ "position", positionJson }
				};

				nodeLayout.Add(nodeJson);
			}

			json.Add("adventureMapNodeLayout", nodeLayout);


			var edgeLayout = new JArray();

			foreach (var edgeID in instance.GetAllEdgeIDs())
			{
				var edgePath = instance.GetEdgePath(edgeID);
				var pathJson = new JArray();

				// Path points keep their sequence, so an edge whose path has three points becomes
				// a three-element array in the same order.
				foreach (var item in edgePath)
				{
					var itemJson = new JObject()
					{
						{ "x", item.x },
						{ "y", item.y }
					};

					pathJson.Add(itemJson);
				}

				var edgeJson = new JObject()
				{
					{ "id", edgeID },
					{ "path", pathJson }
				};

				edgeLayout.Add(edgeJson);
			}

			json.Add("adventureMapEdgeLayout", edgeLayout);
		}

		protected override string GetJsonType()
		{
			return JsonType;
		}

		private const string JsonType = "adventure-map-layout-data";
	}
}
