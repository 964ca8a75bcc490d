/*
 * Fungus command that opens the chat window for one contact and holds the block until a
 * Wechat_Command_Next event arrives. It stores the contact and a key made of the scene name and
 * block name on WechatManager, and later message commands use that key as their message ID. If
 * OpenWindow returns null, the window is loaded from its asset bundle first, and the listener is
 * registered only after that window is opened.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALDELIX
{
	/// <summary>
	/// 微信 来电界面
	/// </summary>
	[Fungus.CommandInfo("ALDELIX/Wechat", "Incoming", "来电界面", 0)]
	public class WechatIncoming : Fungus.Command {

		[SerializeField][Header("微信好友")][Space(10)]
		private string sendName;


		public override void OnEnter()
		{
			base.OnEnter();

			COMSingleton<WechatManager>.Instance.NowName = sendName;
			COMSingleton<WechatManager>.Instance.NowBlockName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_" + this.ParentBlock.BlockName;

			UIWechatWindow wechatWindow = UIController.Instance.OpenWindow<UIWechatWindow>(PrefabPath.UI_Wechat_Window);
			if(wechatWindow == null)
			{
				Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this,PrefabPath.UI_Wechat_WindowAB,
					bundle =>
					{
						GameObject wechat_window = bundle.LoadAsset<GameObject>("UIWechatWindow");
						UIController.Instance.OpenWindow<UIWechatWindow>(wechat_window);
						Singleton<EventDispatcher>.Instance.AddListener(EnumEventType.Wechat_Command_Next, onNext);
					}
				);
			}
			else
			{
				Singleton<EventDispatcher>.Instance.AddListener(EnumEventType.Wechat_Command_Next, onNext);
			}
		}
		
		void onNext(BaseEventArgs args)
		{
			// The listener is removed before Continue, so a later Next event cannot advance this
			// command a second time.
			Singleton<EventDispatcher>.Instance.RemoveListener(EnumEventType.Wechat_Command_Next, onNext);
			Continue();
		}
	}
}
