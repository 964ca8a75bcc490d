/*
 * Reads the top-level sections of gamebook JSON into containers. Initial game state markers,
 * feedback, conditions, components and modules each go through a supplied deserializer, with one
 * call per item in order. Nodes are built in two passes: the first creates every node so that each
 * can be looked up by ID, and the second completes each node using that lookup.
 */
using System.Collections.Generic;

using ZALVITIX.Core.Assets;

using ZALVITIX.Core.Components;

using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.Modules;

using ZALVITIX.Core.Nodes;

namespace ZALVITIX.Core.IO
{
	/// <summary>
	/// Utility class to read gamebook data from JSON files.
	/// </summary>
	public static class RootJsonReader
	{
		public static IGameState ReadInitialGameState(JToken json, IJsonDeserializer<IMarker> deserializer)
		{
			var initialGameState = new GameState();

			var jsonMarkers = json["initialGameState"].Children();

			initialGameState.AddRange(DeserializeJsonNodes(jsonMarkers, deserializer));

			return initialGameState;
		}

		public static IBaseContainer<IFeedback> ReadFeedback(JToken json, IJsonDeserializer<IFeedback> deserializer)
		{
			var feedback = new BaseContainer<IFeedback>();

			var jsonFeedback = json["feedback"].Children();

			feedback.AddRange(DeserializeJsonNodes(jsonFeedback, deserializer));

			return feedback;
		}

		public static IBaseContainer<ICondition> ReadConditions(JToken json, IJsonDeserializer<ICondition> deserializer)
		{
			var conditions = new BaseContainer<ICondition>();

			var jsonConditions = json["conditions"].Children();

			conditions.AddRange(DeserializeJsonNodes(jsonConditions, deserializer));

			return conditions;
		}

		public static IBaseContainer<IModuleComponent> ReadComponents(JToken json, IJsonDeserializer<IModuleComponent> deserializer)
		{
			var components = new BaseContainer<IModuleComponent>();

			var jsonComponents = json["components"];

			components.AddRange(DeserializeJsonNodes(jsonComponents, deserializer));

			return components;
		}

		public static IBaseContainer<IModule> ReadModules(JToken json, IJsonDeserializer<IModule, IAssetInstanceSource> deserializer, IAssetInstanceSource assetInstanceSource)
		{
			var modules = new BaseContainer<IModule>();

			var jsonModules = json["modules"];

			// The same asset instance source is passed to every module deserialization call.
			modules.AddRange(DeserializeJsonNodes(jsonModules, deserializer, assetInstanceSource));

			return modules;
		}

		public static IBaseContainer<INode> ReadNodes(JToken json, IBaseContainer<IModule> modules, ITransitionEffectSource transitionEffectSource)
		{
			var nodeDeserializers = new List<NodeJsonDeserializer>();
			var tmpNodes = new BaseContainer<INode>();

			foreach (var jsonNode in json["nodes"])
			{
				var deserializer = new NodeJsonDeserializer(jsonNode);
				nodeDeserializers.Add(deserializer);

				// First pass: each node is created with only a module lookup and added to
				// tmpNodes. Its deserializer is kept so that the second pass finishes that same
				// node.
				var node = deserializer.StartCreation(modules.Get);

				tmpNodes.Add(node);
			}

			var nodes = new BaseContainer<INode>();
			// This lookup reads from tmpNodes, which by now holds every node from the first pass.
			// An ID that refers to a node later in the array therefore still resolves.
			var getNodeByID = new System.Func<string, INode>(tmpNodes.Get);

			foreach (var nodeDeserializer in nodeDeserializers)
			{
				// The final container receives whatever FinishCreation returns, in the order the
				// nodes appear in the JSON.
				nodes.Add(nodeDeserializer.FinishCreation(getNodeByID, transitionEffectSource));
			}

			return nodes;
		}

		/// <summary>
		/// Collects one result per JSON item, in order. Null results are kept, unlike in the save
		/// state deserializer, which filters them out.
		/// </summary>
		private static List<T> DeserializeJsonNodes<T>(IEnumerable<JToken> jsonNodes, IJsonDeserializer<T> deserializer) where T : class
		{
			var result = new List<T>();

			foreach (var jsonNode in jsonNodes)
			{
				var instance = deserializer.FromJson(jsonNode);

				result.Add(instance);
			}

			return result;
		}

		/// <summary>
		/// Works like the single-parameter overload, but passes the same dependencies object to
		/// every call.
		/// </summary>
		private static List<T> DeserializeJsonNodes<T, U>(IEnumerable<JToken> jsonNodes, IJsonDeserializer<T, U> deserializer, U dependencies) where T : class
		{
			var result = new List<T>();

			foreach (var jsonNode in jsonNodes)
			{
				var instance = deserializer.FromJson(jsonNode, dependencies);

				result.Add(instance);
			}

			return result;
		}
	}
}
