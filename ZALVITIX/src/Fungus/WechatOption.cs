/*
 * Menu command that adds its choice to the options panel of the open chat window rather than a
 * standard menu dialog, then continues straight away so that following commands also run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fungus
{
	[CommandInfo("ALDELIX/Wechat",
				 "WechatOption",
				 "Displays a button in a multiple choice menu")]
	public class WechatOption : Menu
	{
		public override void OnEnter()
		{
			ALDELIX.UIWechatWindow wechatWindow = (ALDELIX.UIWechatWindow)ALDELIX.UIController.Instance.ActiveUIPanel;

			Next(wechatWindow);
		}

		void Next(ALDELIX.UIWechatWindow wechatWindow)
		{
			if (wechatWindow != null && wechatWindow.options != null)
			{
				// The key joins scene name, flowchart name and ItemId with underscores, and is
				// also the ID given to the option.
				string itemId = SceneManager.GetActiveScene().name + "_" + GetFlowchart().name + "_" + this.ItemId;

				int price = COMSingleton<ALDELIX.PlayerInfoController>.Instance.GetMenuPay(itemId);

				if (price == 1 )
				{
					keyPrice = 0;
					diaPrice = 0;
				}

				// The option is hidden if hideIfVisited is set and the target block has run at
				// least once, or if hideThisOption is true.
				bool hideOption = (hideIfVisited && targetBlock != null && targetBlock.GetExecutionCount() > 0) || hideThisOption.Value;

				MenuDialog menu = wechatWindow.options;

				menu.SetActive(true);

				Flowchart flowchart = GetFlowchart();

				string subbedText = flowchart.SubstituteVariables(text);

				menu.AddOption(itemId, subbedText, interactable.Value, hideOption, targetBlock, 0, 0);
			}

			// Continue runs even when there is no window or options panel, so the block does not
			// stop here.
			Continue();
		}
	}
}
