/*
 * Pairs a wallet with store properties so store logic reaches both through one object; both are
 * set once in the constructor.
 */
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Data.PersistRecords;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public class LocalStore
    {
        public LocalStore(Wallet wallet, StoreProperties properties)
        {
            Wallet = wallet;
            Properties = properties;
        }

        public StoreProperties Properties { get; private set; }

        public Wallet Wallet { get; private set; }
    }
}
