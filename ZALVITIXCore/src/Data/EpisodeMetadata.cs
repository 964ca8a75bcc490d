/*
 * Describes one cached episode: its ID, format version, caching Timestamp, and where its folder
 * lives as a path relative to the root and as a file URL.
 */
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.Data
{
	public class EpisodeMetadata : IIDIdentified<string>
	{
		public string ID { get; private set; }
		public string Name { get; private set; }
		public string Path { get; private set; }
		public string URL { get; private set; }
		public Timestamp Timestamp { get; private set; }
		public string FormatVersion { get; private set; }

		public EpisodeMetadata(string id, string name, Timestamp timestamp, string formatVersion, string path = null, string url = null)
		{
			ID = id;
			Name = name;
			Path = path;
			URL = url;
			Timestamp = timestamp;
			FormatVersion = formatVersion;
		}

		/// <summary>
		/// Equality and hash codes use ID only, so two copies of the same episode with different
		/// timestamps compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			EpisodeMetadata other = obj as EpisodeMetadata;
			return other != null && other.ID == this.ID;
		}

		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}
	}
}
