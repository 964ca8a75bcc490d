/*
 * Holds the event keys for backend calls, each written as an upper-case area, an underscore and an
 * action, such as CHAPTER_Start. The areas line up with the request kinds in
 * IRemoteApiRequestFactory: push, store, wallet, book, chapter, book state and version.
 */
namespace ZALVITIX.Mobile.GameSparks
{
	public static class LogEventKeyConstants
	{
        public const string PushDeregister = "PUSH_Deregister";
        public const string PushRegister = "PUSH_Register";

        public const string StoreGetProperties = "STORE_GetProperties";
        public const string StoreGetOffers = "STORE_GetOffers";
        public const string StoreFakePurchase = "STORE_FakePurchase";
        public const string WalletRefresh = "WALLET_Refresh";
        public const string WalletSendMutationQueue = "WALLET_SendMutationQueue";
        /// <summary>
        /// Key generation and its time sync are logged under the WALLET area rather than an area of
        /// their own.
        /// </summary>
        public const string WalletGenerateKeys = "WALLET_GenerateKeys";
        public const string WalletSyncKeyGenerationTime = "WALLET_SyncKeyGenerationTime";
        public const string BookGetAll = "BOOK_GetAll";
        public const string ChapterStart = "CHAPTER_Start";
        public const string ChapterRestart = "CHAPTER_Restart";
        public const string ChapterFinish = "CHAPTER_Finish";
        public const string ChapterSelectOption = "CHAPTER_SelectOption";
        /// <summary>
        /// The BOOKSTATE area covers the save-state calls and is kept apart from the BOOK area,
        /// which covers book listings.
        /// </summary>
        public const string BookStateGetAll = "BOOKSTATE_GetAll";
        public const string BookStateGet = "BOOKSTATE_Get";
        public const string BookStateSaveBook = "BOOKSTATE_SaveBook";
        public const string BookStateSaveChapter = "BOOKSTATE_SaveChapter";
        public const string BookStateReset = "BOOKSTATE_Reset";
        public const string BookStateClearAll = "BOOKSTATE_ClearAll";
        public const string VersionUpdate = "VERSION_Update";
	}
}
