/*
 * Shows the current value of a choice timer and can reset it.
 */
namespace ZALVITIX.GraphicNovel.UI
{
	public interface IChoiceTimerUI
	{
		void SetTimerValue( float value );
		void ResetTimer();
	}
}
