/*
 * Brings a given graphic novel character into focus.
 */
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovel.Control
{
	public interface ICharacterFocuser
	{
		void FocusCharacter( IGraphicNovelCharacter character );
	}
}
