/*
 * Selects the develop or product gamebook source, pinned to the values 0 and 1.
 */
namespace ZALVITIX.GraphicNovelClient.DebugConsole
{
	public enum GamebookSourceType
	{
		eDevelopPELRIMEX = 0,

		eProductPELRIMEX = 1
	}
}
