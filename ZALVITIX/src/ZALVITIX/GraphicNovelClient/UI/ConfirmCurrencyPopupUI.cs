namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// Implementation of ConfirmationDialogPopupUI used for currency confirmation.
    /// </summary>
    public class ConfirmCurrencyPopupUI : ConfirmationDialogPopupUI
    {
        public override string WindowID { get { return "Popups.ConfirmCurrency";}}
    }
}
