/*
 * Empty type whose constructor does nothing and which holds no state.
 */
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.Data.PersistRecords;
using ZALVITIX.Core.Options;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public class Inventory
    {
        public Inventory()
        {
        }
    }
}
