/*
 * Holds a sharing entry's ID together with the IDs of its image and of the text content shown
 * above and below it.
 */
namespace ZALVITIX.Core.Data
{
	public class SharingData
	{
		public string ID { get; private set; }
		public string ImageID { get; private set; }
		public string CaptionTopContentID { get; private set; }
		public string CaptionBottomContentID { get; private set; }

		public SharingData(string id, string imageID, string captionTopContentID, string captionBottomContentID)
		{
			ID = id;
			ImageID = imageID;
			CaptionTopContentID = captionTopContentID;
			CaptionBottomContentID = captionBottomContentID;
		}
	}
}
