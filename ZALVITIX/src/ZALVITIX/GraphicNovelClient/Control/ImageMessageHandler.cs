/*
 * Handles the two image message types. Each hides the main message UI and then passes the message
 * to the image controller. Any other message returns false and is left untouched.
 */
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovel.Messages;
using ZALVITIX.GraphicNovelClient.UI;
using UnityEngine;
namespace ZALVITIX.GraphicNovelClient.Control
{
    public class ImageMessageHandler : Core.Client.IMessageHandler
    {
        IImageMessageController _imageMessageController;
        private MainMessageUIController _mainMessageUIController;

        public ImageMessageHandler(IImageMessageController imageMessageController,
            MainMessageUIController mainMessageUIController)
        {
            _imageMessageController = imageMessageController;
            _mainMessageUIController = mainMessageUIController;
        }

        public bool TryHandleMessage(IMessage message, bool reverse = false)
        {
            // ImageMessage is checked first, so a message that is both types goes to
            // ShowImageMessage.
            if (message is ImageMessage)
            {
                // The main message UI is hidden before the image is shown.
                _mainMessageUIController.Hide();
                _imageMessageController.ShowImageMessage(message as ImageMessage);
                return true;
            }
            else if (message is FullImageMessage)
            {
                _mainMessageUIController.Hide();
                _imageMessageController.ShowFullImageMessage(message as FullImageMessage);
                return true;
            }
            // Nothing is hidden or shown when false is returned.
            return false;
        }
    }
}
