/*
 * Declares a generic source that asynchronously provides a timestamped collection of T.
 */
using RSG;

namespace ZALVITIX.Mobile.AdminBackend
{
    public interface ITimestampedCollectionSource<T>
    {
        IPromise<TimestampedCollection<T>> GetAvailableDataAsync();
    }
}
