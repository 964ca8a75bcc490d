/*
 * Fungus command that builds one chat message, stores it through WechatManager and sends it to the
 * UI, then waits for Wechat_Command_Next before the block continues. The message ID is whatever
 * NowBlockName holds at that moment, so messages are grouped under the key set by the last
 * WechatIncoming.
 */
using UnityEngine;

namespace ALDELIX
{
	/// <summary>
	/// 微信 发出消息
	/// </summary>
	[Fungus.CommandInfo("ALDELIX/Wechat",
		"WechatMessage",
		"Send a Wechat message to iPhone")]
	public class WechatMessage : Fungus.Command
	{
		[Tooltip("Message Type")]
		[SerializeField] protected WechatMsg.Type messageType;
		[Tooltip("Voiceover audio to play when writing the text")]
		[SerializeField] private AudioClip voiceOverClip;
		[SerializeField] [HideInInspector] private string voicePath;
		[Tooltip("Voiceover audio to play when writing the text")]
		[SerializeField] protected Sprite image;
		[Tooltip("Sender Name")]
		[SerializeField] protected string sender = "王五";
		[Tooltip("Receiver Name")]
		[SerializeField] protected string receiver = "王五";

		[Tooltip("Message Content")]
		[TextArea(5, 10)]
		[SerializeField] protected string textMessage = string.Empty;

		public override void OnEnter()
		{
			base.OnEnter();

			WechatMsg msg = new WechatMsg
			{
				ID = COMSingleton<WechatManager>.Instance.NowBlockName,
				contact = sender,
				textContent = textMessage,
				type = messageType,
			};

			// Only voice and image messages get a resource, the asset's name, and voice messages
			// also play their clip at once; other types leave resource unset.
			if (msg.type == WechatMsg.Type.VOICE)
			{
				msg.resource = voiceOverClip.name;
				COMSingleton<AudioSourceController>.Instance.ReplaceAudio(voiceOverClip, false, false);
			}
			else if (msg.type == WechatMsg.Type.IMAGE)
			{
				msg.resource = image.name;
			}

			COMSingleton<WechatManager>.Instance.PushMessage(msg);

			// The listener is added before the UI event is triggered, so a Next event raised
			// synchronously while the UI handles the message is still caught.
			Singleton<EventDispatcher>.Instance.AddListener(EnumEventType.Wechat_Command_Next, OnNext);
			Singleton<EventDispatcher>.Instance.TriggerEvent(new EventArgsOne<WechatMsg>(EnumEventType.Wechat_UI_Msg, msg));
		}

		void OnNext(BaseEventArgs args)
		{
			// The listener is removed first, so later Next events do not continue this command
			// again.
			Singleton<EventDispatcher>.Instance.RemoveListener(EnumEventType.Wechat_Command_Next, OnNext);
			Continue();
		}

		public override void OnExit()
		{
			base.OnExit();
		}
	}
}
