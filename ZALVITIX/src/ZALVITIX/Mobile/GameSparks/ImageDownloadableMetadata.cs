/*
 * Registry entry for a cached image file, keyed by download code; equality and hash use only the
 * ID, so entries with the same ID but different paths are equal.
 */
using ZALVITIX.Core;

namespace ZALVITIX.Mobile.GameSparks
{
	public class ImageDownloadableMetadata : IDownloadableMetadata, IIDIdentified<string>
	{
		public string ID { get; set; }
		
		public string RelativePath { get; set; }
		
		public string AbsolutePath { get; set; }

		public override bool Equals(object obj)
		{
			var metadata = obj as ImageDownloadableMetadata;
			return metadata != null && metadata.ID == ID;
		}
		
		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}
	}
}
