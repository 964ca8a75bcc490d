using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.IO;
using ZALVITIX.Core.Episodes;

namespace ZALVITIX.GraphicNovelClient
{
	public static class GamebookConstants
	{
		/// <summary>
		/// Each getter returns a new Portal on every access. SectionName becomes the prefix of Book
		/// and Chapter IDs in GamebookUtils.
		/// </summary>
		public static class PortalType
		{
			public static GamebookSources.Portal DevelopPELRIMEX
			{
				get
				{
					return new GamebookSources.Portal("https://dev-books.example", "DevelopPELRIMEX");
				}
			}

            public static GamebookSources.Portal ProductPELRIMEX
            {
                get
                {
					return new GamebookSources.Portal("https://books.example", "ProductPELRIMEX");
                }
            }

			public static GamebookSources.Portal StagingPELRIMEX
			{
				get
				{
					return new GamebookSources.Portal("https://staging-books.example", "StagingPELRIMEX");
				}
			}

            public static GamebookSources.Portal Develop
			{
				get
				{
					return new GamebookSources.Portal("https://develop.portal.example", "Develop");
				}
			}

			public static GamebookSources.Portal Staging
			{
				get
				{
					return new GamebookSources.Portal("https://staging.portal.example", "Staging");
				}
			}

		}

        public static class LoginInfo
        {
            public const string Username = "GamebookPreview";
            public const string Password = "<PASSWORD>";
        }
    }


	public static class GamebookUtils
	{
		public static class Convert
		{
			/// <summary>
			/// The ID combines portal and episode. For example, "DevelopPELRIMEX" + "book" + "42"
			/// gives "DevelopPELRIMEXbook42", so the same episode from two portals stays distinct.
			/// One loader instance serves all four image slots, and the icon URL is empty.
			/// </summary>
			public static Book ToBook(GamebookSources.Portal portal, EpisodeMetadata episodeMetadata, int number = 1, bool isDefault = false, bool isPromoted = false, int plannedChapters = 1)
			{
				var thumbnailLoader = new DefaultImageLoader(null);

				return new Book(
										 portal.SectionName + "book" + episodeMetadata.ID,
										 number,
										 episodeMetadata.Name,
										 "2.2",
										 plannedChapters,
										 isPromoted,
										 isDefault,
										 string.Empty, //icon URL
										 thumbnailLoader,
										 thumbnailLoader,
										 thumbnailLoader,
										 thumbnailLoader,
										 episodeMetadata.Name);
			}


			/// <summary>
			/// The chapter ID follows the book pattern with "chapter". The episode content is
			/// fetched through an EpisodeMetadataDownloader wrapping the same metadata.
			/// </summary>
			public static Chapter ToChapter(GamebookSources.Portal portal, EpisodeMetadata episodeMetadata, Book book, IEpisodeSource episodeSource, int number = 1, string description = "", int version = 0)
			{
				return new Chapter(
									portal.SectionName + "chapter" + episodeMetadata.ID,
									episodeMetadata.Name,
									description,
									new EpisodeMetadataDownloader(episodeMetadata),
									book,
									version,
									number,
									false,
									episodeSource);
			}
		}
	}
}
