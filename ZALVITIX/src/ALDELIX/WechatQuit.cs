/*
 * Fungus command that ends a chat: it stops a block, has WechatManager record its data, tells the
 * UI to quit, and clears the current contact and block key.
 */
using UnityEngine;

namespace ALDELIX
{
	/// <summary>
	/// 微信 退出微信界面
	/// </summary>
	[Fungus.CommandInfo("ALDELIX/Wechat", "WechatQuit", "Quit Wechat", 0)]
	public class WechatQuit : Fungus.Command
	{
		[SerializeField]
		protected Fungus.Block targetBlock;

		public override void OnEnter()
		{
			Continue();

			// With no target set, the flowchart's currently selected block is the one stopped.
			if (targetBlock == null)
			{
				Fungus.Flowchart flowchart = GetFlowchart();
				targetBlock = flowchart.SelectedBlock;
			}

			targetBlock.Stop();

			COMSingleton<WechatManager>.Instance.FungusRecordData();

			Singleton<EventDispatcher>.Instance.TriggerEvent(new BaseEventArgs(EnumEventType.Wechat_UI_Quit));

			COMSingleton<WechatManager>.Instance.NowName = string.Empty;
			COMSingleton<WechatManager>.Instance.NowBlockName = string.Empty;
		}
	}
}
