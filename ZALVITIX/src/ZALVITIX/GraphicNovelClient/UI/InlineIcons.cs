/*
 * Holds inline rich-text sprite tags for the diamond and key icons in the Icons sprite set.
 */
namespace ZALVITIX.GraphicNovelClient.UI
{
	public static class InlineIcons
	{
		public const string Diamond = "<sprite=\"Icons\" name=\"diamond\">";
		public const string Key = "<sprite=\"Icons\" name=\"key\">";
	}
}
