using System.Collections.Generic;

namespace ZALVITIX.Core.Components
{
	/// <summary>
	/// Branching component that immediately and automatically selects a branch and invokes it (which usually loads a node, option, or the end module).
	/// Branches's triggers are polled, which is different from a choice component which accepts input.
	/// </summary>
	public class BranchingComponent : IBranchingComponent
	{
		public string ID { get; private set; }
		public IEnumerable<ITrigger> Triggers { get; private set; }

		public BranchingComponent(string id, IEnumerable<ITrigger> triggers)
		{ 
			ID = id;
			Triggers = triggers;
		}

		public void Play()
		{
			// Trigger the first one that is satisfied
			foreach (var trigger in Triggers)
			{
				if (trigger.IsAvailable)
				{
					trigger.Invoke();
					break;
				}
			}
		}
	}
}
