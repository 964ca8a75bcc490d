/*
 * Lets windows without properties derive from the generic base through an empty type.
 */
namespace ZALVITIX.Mobile
{
	public class NullWindowProperties : IWindowProperties {}

	public abstract class OverlayWindowBase : OverlayWindowBase<NullWindowProperties> {}
}
