using UnityEngine;
using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// 朋友圈动态: puts a post in the social feed and keeps it, then continues. A player's post
	/// waits in the feed's editor until the player sends it.
	/// </summary>
	[CommandInfo("ALDELIX/WXF", "Post", "朋友圈动态")]
	[AddComponentMenu("")]
	public class WXFPostCommand : Command
	{
		[Tooltip("是否玩家的动态")]
		[SerializeField] protected bool isPlayer;

		[Tooltip("发布人")]
		[SerializeField] protected string characterName = string.Empty;

		[Tooltip("动态内容")]
		[TextArea(5, 10)]
		[SerializeField] protected string desc = string.Empty;

		[Tooltip("配图")]
		[SerializeField] protected string spriteId = string.Empty;

		public override void OnEnter()
		{
			if (WXFManager.getInstance().AddWXFData(isPlayer, characterName, desc, ParentBlock.BlockName + "_" + ItemId, spriteId))
			{
				WXFManager.getInstance().RecordData();
			}
			Continue();
		}

		public override string GetSummary()
		{
			return characterName + ": " + desc;
		}
	}
}
