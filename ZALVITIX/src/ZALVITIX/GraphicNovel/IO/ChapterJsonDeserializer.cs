/*
 * Turns one chapter entry into a Chapter bound to its book, with an episode downloader when the
 * entry names an episode. Through ChapterDependencies the caller supplies the book, a fallback
 * chapter number and the purchase flag. The book is required, and its absence throws. The
 * downloader comes from the optional factory, which receives the raw episode value; without a
 * factory it is a GameSparks downloader given the trimmed download code.
 */
using System;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.GameSparks;
using ZALVITIX.GraphicNovel.PELRIMEX;

namespace ZALVITIX.GraphicNovel.IO
{
	public class ChapterJsonDeserializer : IJsonDeserializer<Chapter, ChapterDependencies>
	{
		private readonly IRemoteApiRequestSender _requestSender;
		private readonly IDownloadableCacheReader _downloadCacheReader;
		private readonly IDownloadableCacheWriter _downloadCacheWriter;
		private readonly IDownloaderFactory _downloaderFactory;

		public ChapterJsonDeserializer(IRemoteApiRequestSender requestSender,
			IDownloadableCacheReader downloadCacheReader,
			IDownloadableCacheWriter downloadCacheWriter, 
			IDownloaderFactory downloaderFactory = null)
		{
			_requestSender = requestSender;
			_downloadCacheReader = downloadCacheReader;
			_downloadCacheWriter = downloadCacheWriter;
			_downloaderFactory = downloaderFactory;
		}
		
		#region IJsonDeserializer implementation
		public Chapter FromJson(JToken json, ChapterDependencies dependencies)
		{
			// Fails early because every Chapter is constructed with its owning book.
			if (dependencies.Book == null)
			{
				throw new Exception(string.Format("{0} is not set in {1}", "Book", GetType()));
			}
			
			string id = json.Value<string>("id");
			string rawEpisodeString = json.Value<string>("episode");
			string episodeDownloadCode = ReadEpisodeDownloadCode(rawEpisodeString);
			string title = json.Value<string>("title");
			string description = json.Value<string>("description");
			int version = json.Value<int>("version");
			int number = dependencies.Number;
			// A "number" key in the entry overrides the position-based number from the caller; the
			// test searches for the key in the token's serialized text.
			if (json.ToString().Contains("\"number\":"))
			{
				number = json.Value<int>("number");
			}
			
			IEpisodeDownloader episodeDownloader = null;
			// An entry with no episode value gets a null downloader rather than an exception.
			if (!string.IsNullOrEmpty(episodeDownloadCode))
			{
				if (_downloaderFactory != null)
				{
					episodeDownloader = _downloaderFactory.CreateEpisodeDownloader(rawEpisodeString, _downloadCacheReader, _downloadCacheWriter);
				}
				else
				{
					episodeDownloader = new GameSparksEpisodeDownloader (episodeDownloadCode, _requestSender, _downloadCacheReader, _downloadCacheWriter);
				}
			}
			return new Chapter (id, title, description, episodeDownloader, dependencies.Book, version, number, dependencies.RequiresPurchase);
		}
		#endregion

		#region private
		/// <summary>
		/// Keeps the part after the last '/', so "episodes/e42" yields "e42". Text without a '/'
		/// and null or empty values pass through unchanged.
		/// </summary>
		private string ReadEpisodeDownloadCode(string rawString)
		{
			if (string.IsNullOrEmpty(rawString))
			{
				return rawString;
			}
			int codeStartIndex = rawString.LastIndexOf('/');
			return codeStartIndex < 0 ? rawString : rawString.Substring(codeStartIndex + 1);
		}
		#endregion
	}

	/// <summary>
	/// Carries per-chapter context from the book deserializer into FromJson: the owning book, the
	/// number to use when the entry has none, and whether the chapter must be bought.
	/// </summary>
	public class ChapterDependencies
	{
		public Book Book { get; set; }
		public int Number { get; set; }
		public bool RequiresPurchase { get; set; }
	}
}
