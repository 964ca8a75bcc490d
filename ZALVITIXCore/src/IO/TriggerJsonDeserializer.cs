/*
 * Builds triggers from JSON, and every trigger shares the end-trigger flag given to the
 * constructor. The condition ID and feedback ID are read now but resolved lazily through closures,
 * so the lookups run only when the trigger calls them. An empty or missing ID returns null without
 * calling the lookup.
 */
using System;

using ZALVITIX.Core.Components;

using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	public class TriggerJsonDeserializer : IJsonDeserializer<ITrigger>
	{
		public TriggerJsonDeserializer(bool isEndTrigger, Func<string, ICondition> getCondition, Func<string, IFeedback> getFeedback)
		{
			_isEndTrigger = isEndTrigger;
			_getCondition = getCondition;
			_getFeedback = getFeedback;
		}

		public ITrigger FromJson(JToken json)
		{
			var id = json.Value<string>("id");

			var conditionID = json.Value<string>("conditionId");

			Func<ICondition> getCondition = () =>
			{
				if (string.IsNullOrEmpty(conditionID))
				{
					return null;
				}

				return _getCondition(conditionID);
			};

			var feedbackID = json.Value<string>("feedbackId");

			Func<IFeedback> getFeedback = () =>
			{
				if (string.IsNullOrEmpty(feedbackID))
				{
					return null;
				}

				return _getFeedback(feedbackID);
			};

			return new Trigger(id, _isEndTrigger, getCondition, getFeedback);
		}

		private readonly bool _isEndTrigger;
		private readonly Func<string, ICondition> _getCondition;
		private readonly Func<string, IFeedback> _getFeedback;
	}
}
