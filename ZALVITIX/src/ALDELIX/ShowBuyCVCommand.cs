/*
 * A Fungus command that shows the dubbing purchase button only to players who have not paid for
 * dubbing.
 */
using Fungus;

namespace ALDELIX
{
	/// <summary>
	/// 显示配音购买按钮
	/// </summary>
	[CommandInfo("ALDELIX/BuyCV", "ShowBuyCV", "显示配音购买按钮")]
	public class ShowBuyCVCommand:Command
	{
		public ShowBuyCVCommand()
		{
		}

		public override void OnEnter()
		{
			PlayerInfo playerInfo = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo();
			UIReaderPage readerPage = UIController.Instance.CurrentPage as UIReaderPage;
			// The player info is read before the page check, so that lookup happens on every run.
			if (!playerInfo.dubPayed && readerPage != null)
			{
				readerPage.SetBuyCVButtonActive(true);
			}

			Continue();
		}
	}
}
