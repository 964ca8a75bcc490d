/*
 * Declares UI that shows a character emotion picked by capability ID and can be enabled or
 * disabled.
 */
namespace ZALVITIX.GraphicNovel.UI
{
	public interface ICharacterEmotionUI
	{
		void SetEmotion( string capabilityID );

		void Enable();
		void Disable();
	}
}
