/*
 * Builds an InitializeWhileTransitioningStrategy and fills its pre-, during- and
 * post-initialization effects from the matching JSON entries. Each effect goes through a new
 * TransitionEffectJsonDeserializer with the shared effect source. A missing entry leaves that
 * effect as the constructor set it.
 */
using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.Nodes;

namespace ZALVITIX.Core.IO
{
	internal class TransitionStrategyJsonDeserializer
	{
		public ITransitionStrategy FromJson(JToken json, ITransitionEffectSource transitionEffectSource)
		{
			var strategy = new InitializeWhileTransitioningStrategy();

			var preInitEffectJson = json["preInitEffect"];

			if (preInitEffectJson != null)
			{
				strategy.PreInitEffect = new TransitionEffectJsonDeserializer().FromJson(preInitEffectJson, transitionEffectSource);
			}

			var duringInitEffectJson = json["duringInitEffect"];

			if (duringInitEffectJson != null)
			{
				strategy.DuringInitEffect = new TransitionEffectJsonDeserializer().FromJson(duringInitEffectJson, transitionEffectSource);
			}

			var postInitEffectJson = json["postInitEffect"];

			if (postInitEffectJson != null)
			{
				strategy.PostInitEffect = new TransitionEffectJsonDeserializer().FromJson(postInitEffectJson, transitionEffectSource);
			}

			return strategy;
		}
	}
}
