/*
 * Declares a target for mutation objects that can apply one, try to apply one with a success flag,
 * or check first.
 */
namespace ZALVITIX.Mobile.AdminBackend
{
	public interface IMutatable
	{
		void ApplyMutation( MutationObject mutation );
		bool TryApplyMutation( MutationObject mutation );
		bool CanApplyMutation( MutationObject mutation );
	}
}
