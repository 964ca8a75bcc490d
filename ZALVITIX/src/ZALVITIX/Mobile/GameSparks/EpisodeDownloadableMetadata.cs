/*
 * Registry entry mapping a download code (ID) to an episode ID; two such entries are equal
 * whenever their IDs match, whatever their episode IDs.
 */
using ZALVITIX.Core;

namespace ZALVITIX.Mobile.GameSparks
{
	public class EpisodeDownloadableMetadata : IDownloadableMetadata, IIDIdentified<string>
	{
		public string ID { get; set; }
		
		public string EpisodeID { get; set; }

		public override bool Equals(object obj)
		{
			var metadata = obj as EpisodeDownloadableMetadata;
			return metadata != null && metadata.ID == ID;
		}

		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}
	}
}
