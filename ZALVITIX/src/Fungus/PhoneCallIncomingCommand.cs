/*
 * Starts a call record, then opens the phone-call window on the caller. When opening by path
 * returns null, the window is loaded from its asset bundle instead. Only once a window is open
 * does the command raise the incoming event and wait for the window's continue answer.
 */
using UnityEngine;
using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// 来电: opens the phone-call window on the caller and waits until the player answers. The call
	/// is recorded under the scene and block names.
	/// </summary>
	[CommandInfo("ALDELIX/PhoneCall", "Incoming", "来电界面，接听后继续")]
	[AddComponentMenu("")]
	public class PhoneCallIncomingCommand : PhoneCallCommand
	{
		[Tooltip("来电人")]
		[SerializeField] protected string characterName = string.Empty;

		public override void OnEnter()
		{
			PhoneCallIncomingData incoming = new PhoneCallIncomingData { CharacterName = characterName };
			// For example, scene "Chapter1" and block "CallA" give the call ID "Chapter1_CallA".
			string callId = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_" + ParentBlock.BlockName;
			COMSingleton<PhoneCallDataManager>.Instance.StartCall(callId, characterName);

			UIPhoneCallWindow window = UIController.Instance.OpenWindow<UIPhoneCallWindow>(PrefabPath.UI_PhoneCallWindow, incoming);
			if (window == null)
			{
				Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_PhoneCallWindowAB, (bundle) =>
				{
					GameObject prefab = bundle.LoadAsset<GameObject>("UIPhoneCallWindow");
					UIController.Instance.OpenWindow<UIPhoneCallWindow>(prefab, incoming);
					// The event is raised inside the load callback, so the window opened from the
					// bundle already exists when it arrives.
					RaiseAndWait(new EventArgsOne<PhoneCallIncomingData>(EnumEventType.PhoneCall_Command_Incoming, incoming));
				});
			}
			else
			{
				RaiseAndWait(new EventArgsOne<PhoneCallIncomingData>(EnumEventType.PhoneCall_Command_Incoming, incoming));
			}
		}

		public override string GetSummary()
		{
			return characterName + " 来电";
		}
	}
}
