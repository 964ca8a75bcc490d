/*
 * Every request method here returns an already rejected promise holding a NotSupportedException,
 * and IsEnabled always reports false, so nothing is ever sent and no call ever resolves. Callers
 * can check IsEnabled before calling, or attach a Catch handler, to handle this controller and the
 * online one through the same IRemoteSaveStateController interface.
 */
using System;
using ZALVITIX.Core.Utils;
using RSG;

namespace ZALVITIX.GraphicNovel.SaveState
{
    /// <summary>
    ///     Remote save state controller used for offline playthroughs
    /// </summary>
    public class NullRemoteSaveStateController : IRemoteSaveStateController
    {
        public bool IsEnabled
        {
            get { return false; }
        }

        public IPromise<JsonResponse> FinishChapterAsync(string bookID, string chapterID)
        {
            return GetNotSupportedExceptionPromise<JsonResponse>("FinishChapterAsync");
        }

        public IPromise<JsonResponse> GetAllBookSaveStatesAsync()
        {
            return GetNotSupportedExceptionPromise<JsonResponse>("GetAllBookSaveStatesAsync");
        }

        public IPromise<JsonResponse> GetBookSaveStateAsync(string bookID)
        {
            return GetNotSupportedExceptionPromise<JsonResponse>("GetBookSaveStateAsync");
        }

        public IPromise<JsonResponse> ResetBookStateAsync(string bookID, Timestamp timestamp)
        {
            return GetNotSupportedExceptionPromise<JsonResponse>("ResetBookStateAsync");
        }

        public IPromise<JsonResponse> SaveBookStateAsync(string bookStateJsonString, string bookID)
        {
            return GetNotSupportedExceptionPromise<JsonResponse>("SaveBookStateAsync");
        }

        public IPromise<JsonResponse> SaveChapterStateAsync(string chapterStateJsonString, string chapterID,
            string bookID, Timestamp bookTimestamp)
        {
            return GetNotSupportedExceptionPromise<JsonResponse>("SaveChapterStateAsync");
        }

        /// <summary>
        /// The message is built from the runtime type name and the calling method's name, e.g.
        /// "NullRemoteSaveStateController does not support SaveBookStateAsync"; GetType keeps the
        /// name correct in subclasses.
        /// </summary>
        private IPromise<T> GetNotSupportedExceptionPromise<T>(string methodName)
        {
            return Promise<T>.Rejected(new NotSupportedException(string.Format("{0} does not support {1}",
                GetType().Name, methodName)));
        }
    }
}
