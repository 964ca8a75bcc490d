using ZALVITIX.Core.Nodes;
using System;

namespace ZALVITIX.Core
{
	/// <summary>
	/// Boolean marker describing an achievement, with localization IDs, an image and the node it
	/// was unlocked at.
	/// </summary>
	public class AchievementMarker : BaseMarker<bool>
	{
		/// <summary>
		/// Language Content ID for localization
		/// </summary>
		public string TitleContentID { get; private set; }

		/// <summary>
		/// Language Content ID for localization
		/// </summary>
		public string DescriptionContentID { get; private set; }

		/// <summary>
		/// Asset ID of the image that should be shown
		/// </summary>
		public string ImageID { get; private set; }

		/// <summary>
		/// Last Node that this marker was set in
		/// </summary>
		public string UnlockedAtNodeID { get; set; }

		/// <summary>
		/// Only id is checked for null; title and content IDs may be null. Setting Value here may
		/// raise ValueChanged, though no handler can be attached yet.
		/// </summary>
		public AchievementMarker(string id, string title, bool value, string titleContentID, string descriptionContentID, string imageID = null, string unlockedAtNodeID = null) : base(id, title)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			Value = value;
			TitleContentID = titleContentID;
			DescriptionContentID = descriptionContentID;
			ImageID = imageID;
			UnlockedAtNodeID = unlockedAtNodeID;
		}
	}
}
