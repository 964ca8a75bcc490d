/*
 * Tests an achievement marker against a fixed bool. The comparator is always Equal, so no other
 * comparison can be configured.
 */
using System;

namespace ZALVITIX.Core
{
	public class AchievementMarkerValueCondition : BaseCondition<AchievementMarker, bool>
	{
		private readonly bool _value;

		public AchievementMarkerValueCondition(string id, string target, Func<string, IMarker> getMarker, bool value) : base(id, target, ComparatorType.Equal, getMarker)
		{
			_value = value;
		}

		protected override bool GetValue()
		{
			return _value;
		}
	}
}
