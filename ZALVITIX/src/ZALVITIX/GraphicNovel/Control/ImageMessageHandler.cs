/*
 * Claims image messages and passes them to the image message controller for display. It returns
 * false for every other message type, so callers can tell the message was not handled.
 */
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Assets;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{
    /// <summary>
    /// 
    /// Handles ImageMessages by showing them with the IImageMessageController.
    /// 
    /// </summary>
    public class ImageMessageHandler : IMessageHandler
    {
        public ImageMessageHandler(IImageMessageController imageMessageController)
        {
            _imageMessageController = imageMessageController;
        }

        #region IMessageHandler Implementation

        public bool TryHandleMessage(IMessage message, bool reverse = false)
        {
            if (!(message is ImageMessage))
            {
                return false;
            }

            // The is-check above guarantees that this as-cast is not null.
            _imageMessageController.ShowImageMessage(message as ImageMessage);
            return true;
        }

        #endregion

        #region Fields

        private IImageMessageController _imageMessageController;

        #endregion
    }
}
