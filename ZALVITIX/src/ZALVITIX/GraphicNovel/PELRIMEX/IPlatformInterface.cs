/*
 * Declares the calls to an external platform layer: login, chapter start, restart and finish, book
 * and chapter state, premium option purchase, play statistics, saving and sharing images, file
 * upload and download, an evaluate view, and event reports. Most calls return an RSG promise of
 * JsonResponse, so results are chained asynchronously. StartNextChapter, ShowPlatform and
 * DataReport return nothing.
 */
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.SaveState;
using RSG;
using Newtonsoft.Json;
namespace ZALVITIX.GraphicNovel.PELRIMEX
{
    /// <summary>
    /// Includes interfaces used to communicate with Taiwan SDK(login, data reporting, data handling)
    /// </summary>
    public interface IPlatformInterface
    {
        IPromise<JsonResponse> Login(string openID, string sessionID, string userID, int from);

        IPromise<JsonResponse> StartChapter(string bookID, string chapterID);
        IPromise<JsonResponse> RestartChapter(string bookID, string chapterID);
        IPromise<JsonResponse> FinishChapter(string bookID, string chapterID);

        IPromise<JsonResponse> GetBookStateAsyn(string bookID);

        IPromise<JsonResponse> SaveBookStateAsync(string bookStateJsonString, string bookID);
        /// <summary>
        /// A chapter save carries the book timestamp, unlike SaveBookStateAsync, which takes only
        /// the JSON and the book ID.
        /// </summary>
        IPromise<JsonResponse> SaveChapterStateAsync(string chapterStateJsonString, string chapterID, string bookID, Timestamp bookTimestamp);

        /// <summary>
        /// Takes two price pairs matched by suffix, cost with currency and cost1 with currency1, so
        /// both are sent in one call.
        /// </summary>
        IPromise<JsonResponse> PurchaseSelectOption(string bookID, string chapterID,string optionID,
            string premiumID, int cost, int cost1, string currency, string currency1);

        IPromise<JsonResponse> SendPlayData(string bookID, int playTime, int clickCount);

        void StartNextChapter();

        /// <summary>
        /// When the flag is omitted, bChapterCompleted is false.
        /// </summary>
        void ShowPlatform(bool bChapterCompleted = false);

        IPromise<JsonResponse> SaveImage(string imagePath);

        IPromise<JsonResponse> ShareImage(string imagePath);

        IPromise<JsonResponse> BuyCallPhoneData( string title, int keyprice, int dioprice );
        IPromise<JsonResponse> UploadFiles(System.Collections.Generic.List<string> textPaths);

        IPromise<JsonResponse> DownloadFiles(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> texts);
        IPromise<JsonResponse> ShowEvaluateView();
        void DataReport(string eventID, string eventParam, string eventValue, string extra);

    }
}
