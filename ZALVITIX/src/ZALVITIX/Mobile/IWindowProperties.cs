namespace ZALVITIX.Mobile
{
    /// <summary>
    /// The data a window is shown with; each window type has its own properties class.
    /// </summary>
    public interface IWindowProperties
    {
    }
}
