/*
 * Builds a transition from JSON. The destination node is resolved by ID through the supplied
 * lookup. A strategy is deserialized when a "strategy" entry exists; otherwise a new
 * InitializeWhileTransitioningStrategy is used.
 */
using System;

using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.Nodes;

namespace ZALVITIX.Core.IO
{
	internal class TransitionJsonDeserializer
	{
		public ITransition FromJson(JToken json, INode startNode, Func<string, INode> getNodeByID, ITransitionEffectSource transitionEffectSource)
		{
			var transitionID = json.Value<string>("id");

			var triggerID = json.Value<string>("triggerId");
			var destinationNodeID = json.Value<string>("destinationNodeId");

			// The lookup is called immediately, so it must already know every node that a
			// destination ID can name.
			var destinationNode = getNodeByID(destinationNodeID);

			var strategyJson = json["strategy"];

			ITransitionStrategy strategy = null;

			if (strategyJson != null)
			{
				strategy = new TransitionStrategyJsonDeserializer().FromJson(strategyJson, transitionEffectSource);
			}
			else
			{
				strategy = new InitializeWhileTransitioningStrategy();
			}

			return new Transition(transitionID, triggerID, startNode, destinationNode, strategy);
		}
	}
}
