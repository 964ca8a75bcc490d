using System;
using System.Collections.Generic;

namespace ZALVITIX.Core
{
	/// <summary>
	/// Applies other feedbacks by ID in list order.
	/// </summary>
	public class FeedbackGroup : IFeedback
	{
		private List<string> _feedbackIds;
		private Func<string, IFeedback> _feedbackSource;

		public string ID { get; private set; }

		public FeedbackGroup(string id, List<string> feedbackIds, Func<string, IFeedback> feedbackSource)
		{
			ID = id;
			// Copied so later changes to the caller's list do not alter this group.
			_feedbackIds = new List<string>(feedbackIds);
			_feedbackSource = feedbackSource;
		}

		public void Apply()
		{
			foreach (var fID in _feedbackIds)
			{
				// IDs resolve at each Apply, so replaced feedbacks take effect. A null result
				// is skipped.
				var f = _feedbackSource(fID);
				if (f != null)
				{
					f.Apply();
				}
			}
		}
	}
}
