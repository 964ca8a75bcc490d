/*
 * Declares remote save-state calls, with an IsEnabled flag, for fetching, saving, resetting and
 * finishing book and chapter state. Each call resolves an RSG promise with a JsonResponse, and
 * both chapter saves and resets carry a Timestamp.
 */
using ZALVITIX.Core.Utils;
using RSG;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public interface IRemoteSaveStateController
    {
        bool IsEnabled { get; }

        IPromise<JsonResponse> GetAllBookSaveStatesAsync();
        IPromise<JsonResponse> GetBookSaveStateAsync( string bookID );
        IPromise<JsonResponse> SaveBookStateAsync( string bookStateJsonString, string bookID );
        IPromise<JsonResponse> SaveChapterStateAsync( string chapterStateJsonString, string chapterID, string bookID, Timestamp bookTimestamp );
        IPromise<JsonResponse> ResetBookStateAsync( string bookID, Timestamp timestamp );
        IPromise<JsonResponse> FinishChapterAsync( string bookID, string chapterID );
    }

}
