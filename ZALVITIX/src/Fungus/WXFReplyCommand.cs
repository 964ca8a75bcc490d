using UnityEngine;
using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// 朋友圈回复: puts a reply under the feed's post with the text toDesc (or, with replayDesc set,
	/// an answer to the reply with that text) and keeps it, then continues. A player's reply waits
	/// in the post's reply picker.
	/// </summary>
	[CommandInfo("ALDELIX/WXF", "Reply", "朋友圈回复")]
	[AddComponentMenu("")]
	public class WXFReplyCommand : Command
	{
		[Tooltip("是否玩家的回复")]
		[SerializeField] protected bool isPlayer;

		[Tooltip("回复人")]
		[SerializeField] protected string characterName = string.Empty;

		[Tooltip("被回复人")]
		[SerializeField] protected string toName = string.Empty;

		[Tooltip("回复内容")]
		[TextArea(5, 10)]
		[SerializeField] protected string desc = string.Empty;

		[Tooltip("所回复动态的内容")]
		[SerializeField] protected string toDesc = string.Empty;

		[Tooltip("所回复的回复内容")]
		[SerializeField] protected string replayDesc = string.Empty;

		public override void OnEnter()
		{
			WXFManager.getInstance().AddReplyData(isPlayer, replayDesc, characterName, toName, desc, toDesc, ParentBlock.BlockName + "_" + ItemId);
			WXFManager.getInstance().RecordData();
			Continue();
		}

		public override string GetSummary()
		{
			return characterName + " → " + toName + ": " + desc;
		}
	}
}
