/*
 * Declares a remote source of book store data, with a flag telling whether the source is enabled.
 */
using RSG;

namespace ZALVITIX.GraphicNovel.BookStore
{
	public interface IRemoteBookStoreDataSource
	{
		bool IsEnabled { get; }
		IPromise<BookStoreData> GetBookStoreDataAsync();
	}
}
