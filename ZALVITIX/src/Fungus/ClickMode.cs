namespace Fungus
{
    /// <summary>
    /// Behaviour of clicking mouse in the dialog.
    /// </summary>
    public enum ClickMode
    {
        /// <summary>
        /// Values are implicit and sequential; add new modes at the end to keep existing numbers.
        /// </summary>
        Disabled,
        ClickAnywhere,
        ClickOnDialog,
        ClickOnButton
    };
}
