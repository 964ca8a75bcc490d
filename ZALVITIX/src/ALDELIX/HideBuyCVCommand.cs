/*
 * A Fungus command that hides the dubbing purchase button on the reader page, if that page is
 * current.
 */
using Fungus;

namespace ALDELIX
{
	/// <summary>
	/// 隐藏配音购买按钮
	/// </summary>
	[CommandInfo("ALDELIX/BuyCV", "HideBuyCV", "隐藏配音购买按钮")]
	public class HideBuyCVCommand:Command
	{
		public HideBuyCVCommand()
		{
		}

		public override void OnEnter()
		{
			UIReaderPage readerPage = UIController.Instance.CurrentPage as UIReaderPage;
			if (readerPage != null)
			{
				readerPage.SetBuyCVButtonActive(false);
			}

			// Runs even when no reader page is shown, so the block never stalls.
			Continue();
		}
	}
}
