/*
 * Shows image messages, with separate entry points for ImageMessage and FullImageMessage.
 */
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Messages;

namespace ZALVITIX.GraphicNovel.Control
{
	public interface IImageMessageController
	{
		void ShowImageMessage( ImageMessage message );
		void ShowFullImageMessage( FullImageMessage message );
	}
}
