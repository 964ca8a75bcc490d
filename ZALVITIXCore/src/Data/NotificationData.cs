/*
 * Pairs a notification ID with the ID of its text content.
 */
namespace ZALVITIX.Core.Data
{
	public class NotificationData
	{
		public string ID { get; private set; }
		public string TextContentID { get; private set; }

		public NotificationData(string id, string textContentID)
		{
			ID = id;
			TextContentID = textContentID;
		}
	}
}
