/*
 * Holds the headline, body text and two button labels for a confirmation dialog, the action for
 * each button, and a flag saying whether the dialog may be dismissed.
 */
using System;
using ZALVITIX.Mobile;
namespace ZALVITIX.Core.UI
{
    public class ConfirmationDialogPopupProperties : IWindowProperties
    {
        public string HeadlineText { get; set; }
        public string DialogText { get; set; }
        public string ConfirmButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public Action OnClickConfirmButton { get; set; }
        public Action OnClickCancelButton { get; set; }
        public bool CanBeDismissed { get; set; }
    }
}
