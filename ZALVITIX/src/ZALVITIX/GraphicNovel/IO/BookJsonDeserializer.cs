/*
 * Builds a Book from one store entry in JSON. It reads the scalar fields, turns each asset path
 * into an image loader and collects any premium tiers. It then passes each chapter entry to the
 * chapter deserializer, with a ChapterDependencies that carries the new book. Most image loaders
 * fetch through GameSparks download codes. The loading image is the exception: when a downloader
 * factory was injected, the factory builds its loader from the full path. All loaders share the
 * request sender, cache reader and cache writer given to the constructor.
 */
using System.Collections.Generic;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.GameSparks;
using System;
using ZALVITIX.Core.Data;
using ZALVITIX.GraphicNovel.PELRIMEX;
using UnityEngine;
using Object = System.Object;

namespace ZALVITIX.GraphicNovel.IO
{
	public class BookJsonDeserializer : IJsonDeserializer<Book>
	{
		private readonly ChapterJsonDeserializer _chapterDeserializer;
		private readonly IRemoteApiRequestSender _requestSender;
		private readonly IDownloadableCacheReader _downloadableCacheReader;
		private readonly IDownloadableCacheWriter _downloadableCacheWriter;
		/// <summary>
		/// Optional; when it is null, the loading image uses a GameSparks loader built from its
		/// download code instead.
		/// </summary>
		private readonly IDownloaderFactory _downloaderFactory;

		public BookJsonDeserializer(ChapterJsonDeserializer chapterDeserializer,
			IRemoteApiRequestSender requestSender,
			IDownloadableCacheReader downloadableCacheReader,
			IDownloadableCacheWriter downloadableCacheWriter,
			IDownloaderFactory downloaderFactory = null)
		{
			_chapterDeserializer = chapterDeserializer;
			_requestSender = requestSender;
			_downloadableCacheReader = downloadableCacheReader;
			_downloadableCacheWriter = downloadableCacheWriter;
			_downloaderFactory = downloaderFactory;
		}

		#region IJsonDeserializer implementation
		public Book FromJson (JToken json)
		{
			string id = json.Value<string>("id");
			string story = json.Value<string>("story");
			int number = json.Value<int>("number");
			string episodeFormatVersion = json.Value<string>("episodeFormatVersion");
			int totalPlannedChapters = json.Value<int>("totalPlannedChapters");
			bool isPromoted = json.Value<bool>("isPromoted");
			bool isDefault = json.Value<bool>("isDefault");
			string releaseCycle = json.Value<string>("releaseCycle");
				
			var assetsJson = json.Value<JObject>("assets");
			string bookCoverCode = ReadDownloadCode(assetsJson.Value<string>("bookCover"));
			string chapterCardImageCode = ReadDownloadCode(assetsJson.Value<string>("chapterCardImage"));
			string bookLoadingImageUrl = assetsJson.Value<string>("bookLoadingImage");
			// The loading image is read twice: the raw value goes to the downloader factory, and
			// the trimmed code goes to the GameSparks fallback.
			string bookLoadingImageCode = ReadDownloadCode(assetsJson.Value<string>("bookLoadingImage"));
			string bookPromotionBannerCode = ReadDownloadCode(assetsJson.Value<string>("bookPromotionBanner"));

			var bookCover = new GameSparksImageLoader(_requestSender, _downloadableCacheReader, _downloadableCacheWriter, bookCoverCode);
			var chapterCardImage = new GameSparksImageLoader(_requestSender, _downloadableCacheReader, _downloadableCacheWriter, chapterCardImageCode);
			IImageLoader loadingImageLoader = null;
			if (_downloaderFactory != null)
			{
				loadingImageLoader = _downloaderFactory.CreageImageLoader(
					bookLoadingImageUrl,
					_downloadableCacheReader,
					_downloadableCacheWriter);
			}
			else
			{
				loadingImageLoader = new GameSparksImageLoader(_requestSender, _downloadableCacheReader, _downloadableCacheWriter, bookLoadingImageCode);
			}
			var bookPromotionBanner = new GameSparksImageLoader(_requestSender, _downloadableCacheReader, _downloadableCacheWriter, bookPromotionBannerCode);

			// The 'as JObject' cast yields null for a missing or non-object "premium" entry, and
			// the check below then leaves the dictionary empty.
			var premiumTiersJson = json["premium"] as JObject;
			Dictionary<string, PremiumTier> premiumTiers = new Dictionary<string, PremiumTier>();
			if(premiumTiersJson != null && premiumTiersJson.HasValues)
			{
				foreach(var premiumTierJson in premiumTiersJson)
				{
					// Each property name of the JSON object becomes the tier key, and the same
					// name is passed in so every PremiumTier carries its own ID.
					premiumTiers.Add(premiumTierJson.Key, ReadPremiumTierFromJson(premiumTierJson.Key, premiumTierJson.Value));
				}
			}
			
			var book = new Book(id, number, story, episodeFormatVersion, totalPlannedChapters, isPromoted, isDefault, releaseCycle, bookCover, chapterCardImage, loadingImageLoader,
				bookPromotionBanner);
			// PremiumTiers is assigned only when at least one tier was read, so a book without
			// tiers keeps whatever value the Book constructor set.
			if (premiumTiers.Count > 0)
			{
				book.PremiumTiers = premiumTiers;
			}
			var chaptersJson = json.Value<JArray>("chapters");
			// Counts accepted chapters only: it advances after a non-null result, so a skipped
			// entry uses up no number. For entries A, B, C where B yields null, A gets number 1
			// and is free, and C gets number 2 and requires purchase.
			int chapterNumber = 0;
			foreach (JToken chapterJson in chaptersJson)
			{
				var dependencies = new ChapterDependencies
				{
					Book = book,
					Number = chapterNumber + 1,
					RequiresPurchase = chapterNumber > 0
				};

				Chapter chapter = _chapterDeserializer.FromJson(chapterJson, dependencies);
				if (chapter != null)
				{
					// Every chapter takes the book's release cycle as its release tag.
					chapter.ReleaseTag = releaseCycle;
					book.AddChapter(chapter);
					chapterNumber++;
				}
			}
			
			return book;
		}
		#endregion

		#region private
		/// <summary>
		/// Returns the text after the last '/', so "covers/abc" gives "abc". A value without a
		/// slash comes back whole, and a null or empty value comes back unchanged.
		/// </summary>
		private string ReadDownloadCode(string rawString)
		{
			if (string.IsNullOrEmpty(rawString))
			{
				return rawString;
			}
			
			int codeStartIndex = rawString.LastIndexOf('/');
			return codeStartIndex < 0 ? rawString : rawString.Substring(codeStartIndex + 1);
		}

		/// <summary>
		/// Maps one premium tier object; the id argument comes from the property name, not from a
		/// field inside the object.
		/// </summary>
		private PremiumTier ReadPremiumTierFromJson(string id, JToken json)
		{
			var premiumTier = new PremiumTier();
			premiumTier.ID = id;
			premiumTier.Name = json.Value<string>("name");
			premiumTier.Cost = json.Value<int>("cost");
			premiumTier.Cost1 = json.Value<int>("cost1");
			premiumTier.Currency = json.Value<string>("currency");
			premiumTier.Currency1 = json.Value<string>("currency1");
			premiumTier.chargingPoint = json.Value<string>("chargingPoint");
			return premiumTier;
		}
		#endregion
	}
}
