/*
 * Declares a message shape that exposes an associated graphic novel character.
 */
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovel.Messages
{
	public interface IIMMessageInterface
	{
        IGraphicNovelCharacter Character { get; }
	}
}
