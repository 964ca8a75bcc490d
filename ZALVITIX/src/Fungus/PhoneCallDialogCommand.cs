using UnityEngine;
using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// 通话对话: one line of the call, shown and voiced by the phone-call window; continues when the
	/// player taps on.
	/// </summary>
	[CommandInfo("ALDELIX/PhoneCall", "Dialog", "通话中的一句对话，点击后继续")]
	[AddComponentMenu("")]
	public class PhoneCallDialogCommand : PhoneCallCommand
	{
		[Tooltip("说话人")]
		[SerializeField] protected string characterName = string.Empty;

		[Tooltip("对话内容")]
		[TextArea(5, 10)]
		[SerializeField] protected string content = string.Empty;

		[Tooltip("配音")]
		[SerializeField] protected AudioClip voiceOverClip;

		public override void OnEnter()
		{
			PhoneCallDialogData dialog = new PhoneCallDialogData
			{
				CharacterName = characterName,
				Content = GetFlowchart().SubstituteVariables(content),
				VoiceOverClip = voiceOverClip,
			};
			COMSingleton<PhoneCallDataManager>.Instance.AddDialog(dialog);
			RaiseAndWait(new EventArgsOne<PhoneCallDialogData>(EnumEventType.PhoneCall_Command_Dialog, dialog));
		}

		public override string GetSummary()
		{
			return characterName + ": " + content;
		}
	}
}
