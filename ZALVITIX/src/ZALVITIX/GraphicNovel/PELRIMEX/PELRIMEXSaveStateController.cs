/*
 * Stores and loads remote save state for books and chapters by forwarding to the platform
 * interface, which returns JSON response promises. IsEnabled follows internet availability. The
 * private helpers wrap the remote API request sender's callback in a promise and turn an error
 * response into an exception. No internet, unparseable error JSON, the invalid-timestamp code and
 * any other error each map to their own case.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Networking;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.PELRIMEX
{
  public class PELRIMEXSaveStateController : IRemoteSaveStateController
  {
    /// <summary>
    /// The error code that ReadResponseErrors maps to InvalidTimestampException.
    /// </summary>
    private const int _invalidTimestampErrorCode = 3;

    private readonly IRemoteApiRequestSender _remoteApiRequestSender;
    private readonly IPlatformInterface _platformInterface;

    public PELRIMEXSaveStateController(
      IRemoteApiRequestSender remoteApiRequestSender,
      IPlatformInterface platformInterface)
    {
      _remoteApiRequestSender = remoteApiRequestSender;
      _platformInterface = platformInterface;
    }

    #region Implementation of IRemoteSaveStateController

    public bool IsEnabled
    {
      get { return InternetStatus.IsAvailable; }
    }

    public RSG.IPromise<JsonResponse> GetAllBookSaveStatesAsync()
    {
      return null;
    }

    public RSG.IPromise<JsonResponse> GetBookSaveStateAsync(string bookID)
    {
      return _platformInterface.GetBookStateAsyn(bookID);
    }

    public RSG.IPromise<JsonResponse> SaveBookStateAsync(string bookStateJsonString, string bookID)
    {
      return _platformInterface.SaveBookStateAsync(bookStateJsonString,bookID);
    }

    public RSG.IPromise<JsonResponse> SaveChapterStateAsync(string chapterStateJsonString, string chapterID, string bookID, Timestamp bookTimestamp)
    {
      return _platformInterface.SaveChapterStateAsync(chapterStateJsonString,chapterID,bookID,bookTimestamp);
    }

    public RSG.IPromise<JsonResponse> FinishChapterAsync(string bookID, string chapterID)
    {
      return _platformInterface.FinishChapter(bookID, chapterID);
    }

    public RSG.IPromise<JsonResponse> ResetBookStateAsync(string bookID, Timestamp timestamp)
    {
      return RSG.Promise<JsonResponse>.Rejected(new Exception("PELRIMEXSaveStateController->ResetBookStateAsync: No Implement."));
    }

    #endregion

    private RSG.IPromise<JsonResponse> SendRequestAndReadJsonResponseAsync(IRemoteApiRequest request)
    {
      // Resolved responses are rewrapped as JsonResponse from their raw JSON string; rejections
      // pass through unchanged.
      return SendRemoteApiRequestAsync(request).Then(response => new JsonResponse(response.JsonString));
    }

    private RSG.IPromise<IRemoteApiResponse> SendRemoteApiRequestAsync(IRemoteApiRequest request)
    {
      var promise = new RSG.Promise<IRemoteApiResponse>();

      // The callback either rejects or resolves, never both, based on HasErrors.
      _remoteApiRequestSender.Send(request, response =>
      {
        if(response.HasErrors)
        {
          promise.Reject(ReadResponseErrors(response));
        }
        else
        {
          promise.Resolve(response);
        }
      });
      
      return promise;
    }

    private RSG.IPromise<T> GetNoInternetRejectedPromise<T>()
    {
      return RSG.Promise<T>.Rejected(new Exception("No internet connection."));
    }

    private Exception ReadResponseErrors(IRemoteApiResponse response)
    {
      // Checked first, so a no-internet response never reaches JSON parsing.
      if(response.IsNoInternetResponse)
      {
        return new Exception("No internet connection");
      }

      JToken errors;
      try
      {
        errors = JToken.Parse(response.ErrorsJsonString);
      }
      catch(Exception)
      {
        // Error text that is not JSON becomes the exception message as it is.
        return new Exception(response.ErrorsJsonString);
      }
      // Only the numeric code field decides the type. For example, a code of 3 gives
      // InvalidTimestampException, and any other code gives a plain exception carrying the raw
      // error JSON.
      int errorCode = errors.Value<int>("code");
      if(errorCode == _invalidTimestampErrorCode)
      {
        return new InvalidTimestampException();
      }

      return new Exception(response.ErrorsJsonString);
    }
  }
}
