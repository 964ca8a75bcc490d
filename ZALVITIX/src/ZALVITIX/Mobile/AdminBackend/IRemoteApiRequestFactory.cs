/*
 * Builds an IRemoteApiRequest for each backend operation: store properties and offers, wallet
 * refresh, the mutation queue, key generation, book and chapter progress, book save states, push
 * registration and version updates. Requests are built here and sent later through
 * IRemoteApiRequest.Send or an IRemoteApiRequestSender, with the IRemoteApiResponse delivered to a
 * callback.
 */
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.AdminBackend
{
    public interface IRemoteApiRequestFactory
    {
        IRemoteApiRequest CreateRefreshStorePropertiesRequest();
        IRemoteApiRequest CreateRefreshWalletRequest();
        IRemoteApiRequest CreateSendMutationQueueRequest( string queueJsonString, Timestamp timestamp );

        IRemoteApiRequest CreateGenerateKeysRequest( int amount );
        /// <summary>
        /// Takes a long timestamp, unlike the Timestamp type used by the save-state and mutation
        /// queue requests.
        /// </summary>
        IRemoteApiRequest CreateSyncKeyGenerationTimeRequest( long timestamp );

        IRemoteApiRequest CreateGetAllOffersRequest();
        IRemoteApiRequest CreateMakeFakePurchaseRequest( string productID );

        IRemoteApiRequest CreateGetAllBooksRequest();
        IRemoteApiRequest CreateStartChapterRequest( string chapterID, string bookID );
        IRemoteApiRequest CreateRestartChapterRequest( string chapterID, string bookID );
        IRemoteApiRequest CreateFinishChapterRequest( string chapterID, string bookID );
        /// <summary>
        /// The argument order differs from the platform interface: the option and premium tier IDs
        /// come before the chapter and book IDs.
        /// </summary>
        IRemoteApiRequest CreateSelectOptionRequest( string optionID, string premiumTierID, string chapterID, string bookID );

        IRemoteApiRequest CreateGetAllBookStatesRequest();
        IRemoteApiRequest CreateGetBookStateRequest( string bookID );
        IRemoteApiRequest CreateSaveBookStateRequest( string bookStateJsonString, string bookID );
        IRemoteApiRequest CreateSaveChapterStateRequest( string chapterStateJsonString, string chapterID, string bookID, Timestamp bookTimestamp );
        IRemoteApiRequest CreateResetBookStateRequest( string bookID, Timestamp timestamp );
        IRemoteApiRequest CreateClearAllBookStatesRequest();

        IRemoteApiRequest CreatePushRegistrationRequest( string pushID );
        IRemoteApiRequest CreatePushDeregistrationRequest( string registrationID );

        IRemoteApiRequest CreateUpdateVersionRequest();
    }
}
