/*
 * Turns a gamebook export document into one or more Books whose chapters point at exported
 * episodes instead of downloadable content. Each export target becomes a chapter. With a single
 * target, everything goes into one book named after the root. With several targets, chapters are
 * grouped by the book named in each target's body. Each chapter uses an EpisodeMetadataDownloader,
 * which reports the episode as already present and resolves at once with its ID, together with the
 * shared episode source.
 */
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Core.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.IO
{
	public class GamebookBookDeserializer : IJsonDeserializer<IEnumerable<Book>>
	{
		private readonly IEpisodeSource _episodeSource;
		
		public GamebookBookDeserializer(IEpisodeSource source)
		{
			_episodeSource = source;
		}

		#region IJsonDeserializer implementation
		public IEnumerable<Book> FromJson(JToken json)
		{
			// Without an "exportTargets" array, the document is logged as unreadable and null is
			// returned to the caller.
			if (json.Value<JArray>("exportTargets") != null)
			{
				return FromExportTargets(json);
			}

			Debug.LogErrorFormat("{0}: Could not read JSON from source {1} with JSON string {2}",
				GetType().Name, _episodeSource.ToString(), json.ToString());
			return null;
		}
		#endregion
		
		#region private
		private IEnumerable<Book> FromExportTargets(JToken json)
		{
			string rootBookName = json.Value<string>("name");
			string rootBookID = json.Value<string>("_id");
			var bookList = new List<Book>();

			var exportTargets = json.Value<JArray>("exportTargets");
			if (exportTargets == null)
			{
				return null;
			}
			// This value is the planned chapter count of every created book and also decides
			// between the single-target and multi-target branches.
			var numberOfExportTargets = Math.Max (1, exportTargets.Count());

			if (numberOfExportTargets == 1)
			{
				// create only one book with one dummychapter
				Book book = CreateBook(rootBookID, rootBookName, numberOfExportTargets);

				var exportTarget = exportTargets.First ();
				string chapterID = exportTarget.Value<string>("_id");
				string chapterName = exportTarget.Value<string>("name");
				string exportUrl = exportTarget.Value<string>("exportUrl");
				// The metadata name joins the root name and the target name with ":\n", so "Quest"
				// and "Intro" give "Quest:\nIntro".
				var metadata = new EpisodeMetadata (chapterID, rootBookName + ":\n" + chapterName, Timestamp.UtcNow, "2.2", null, exportUrl);
				// With a single target, the chapter ID is the target ID prefixed with "chapter",
				// and the chapter is number 1 and free.
				Chapter chapter = new Chapter ("chapter" + metadata.ID, metadata.Name, string.Empty, new EpisodeMetadataDownloader (metadata), book, 0, 1, false, _episodeSource);

				book.AddChapter (chapter);

				bookList.Add(book);
				return bookList;

			} else
			{
				// create multiple books with exportTargets as dummychapters				
				var exportTargetsSortedByName = new JArray(exportTargets.OrderBy((item) => ((string)item["name"])));
				
				foreach (var exportTarget in exportTargetsSortedByName)
				{
					string chapterID = exportTarget.Value<string> ("_id");
					string chapterName = exportTarget.Value<string> ("name");
					string exportUrl = exportTarget.Value<string> ("exportUrl");

					var body = exportTarget.Value<JToken> ("body");
					var exportTargetBookJson = body.Value<JToken> ("book");
					long? bookLastModified = null;
					Book book;
					// Check if this chapter has a predefined book
					if (exportTargetBookJson != null && exportTargetBookJson.HasValues)
					{
						string bookId = exportTargetBookJson.Value<string> ("_id");
						bookLastModified = exportTargetBookJson.Value<long> ("lastModified");

						// Targets naming the same book _id share one Book, so that book's chapters
						// are numbered in name order.
						book = bookList.Find ((b) => b.ID == bookId);
						if (book == null)
						{
							string name = rootBookName + ": " + exportTargetBookJson.Value<string> ("name");
							book = CreateBook (bookId, name, numberOfExportTargets);
							bookList.Add (book);
						}
					}else
					{
						// fallback
						// Create a book with book id and name from the root.
						book = CreateBook (rootBookID, rootBookName, numberOfExportTargets);
						bookList.Add (book);
					}
					var metadata = new EpisodeMetadata (chapterID, rootBookName + ":\n" + chapterName, Timestamp.UtcNow, "2.2", null, exportUrl);
					// The suffix is appended after the metadata was built, so only the chapter
					// title shows the last-modified line, formatted as day/month/year and time.
					chapterName += !bookLastModified.HasValue ? String.Empty : "\nLast Modified: " + UtcConvert.MillisecondsToDateTime(bookLastModified.Value).ToString("dd/MM/yy H:mm:ss");
					// The chapter takes the next free number in its book: the first chapter added
					// is 1, the second is 2.
					Chapter chapter = new Chapter (chapterID, chapterName, string.Empty, new EpisodeMetadataDownloader (metadata), book, 0, book.Chapters.Count() + 1, false, _episodeSource);
					
					book.AddChapter (chapter);
				}
				return bookList;
			}
		}

		/// <summary>
		/// All four image slots share one DefaultImageLoader, and " - " in the name becomes a line
		/// break, so "Saga - Part One" shows as "Saga" over "Part One".
		/// </summary>
		private Book CreateBook(string bookId, string name, int chapterAmount){
			var bookCover = new DefaultImageLoader (null);
			name = name.Replace (" - ", "\n");
			return new Book (bookId,1, name, "2.2", chapterAmount, false, false, String.Empty, bookCover, bookCover, bookCover, bookCover, name);
		}
		#endregion

	}

	/// <summary>
	/// Serves an episode that needs no download: it always reports itself as downloaded and returns
	/// the metadata ID as the episode ID.
	/// </summary>
	public class EpisodeMetadataDownloader : IEpisodeDownloader
	{
		private readonly EpisodeMetadata _metadata;

		public EpisodeMetadataDownloader(EpisodeMetadata metadata)
		{
			_metadata = metadata;
		}

		public bool IsDownloaded
		{
			get { return true; }
		}

		public string DownloadedEpisodeID
		{
			get { return _metadata.ID; }
		}
		
		/// <summary>
		/// The promise is already resolved when it is returned, so the caller gets the metadata ID
		/// without any download.
		/// </summary>
		public RSG.IPromise<string> DownloadEpisodeAsync()
		{
			var promise = new RSG.Promise<string>();
			promise.Resolve(_metadata.ID);
			return promise;
		}
	}
}
