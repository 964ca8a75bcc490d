/*
 * Plain fields for a result popup: a success flag, the message to show and the close-button
 * callback.
 */
using System;
using ZALVITIX.Mobile;
namespace ZALVITIX.GraphicNovelClient.UI
{
    public class IAPResultPopupProperties : IWindowProperties
    {
        public bool Success;
        public string Message;
        public Action OnClickCloseButton;
    }
}
