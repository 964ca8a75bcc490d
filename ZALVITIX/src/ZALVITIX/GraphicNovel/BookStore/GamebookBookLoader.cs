/*
 * Fetches the list of books from a gamebook portal. It logs in once through LoginController and
 * keeps the session, then posts a GraphQL query from a coroutine and turns each returned project
 * into zero or more Book objects. A timeout coroutine started beside the request rejects the same
 * promise if no answer arrives within _timeout seconds, and the request coroutine cancels that
 * timer once it has settled the promise. Books keeps the last successfully read list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Authentication;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.BookStore
{
    public class GamebookBookLoader
    {
        private const string _graphQlUriPath = "/graphql";
        private readonly LoginController _loginController;
        private readonly JsonDeserializerGroup<IEnumerable<Book>> _gamebookBookDeserializerGroup;

        /// <summary>
        /// Null until the first successful login; once set, it is reused by every later request.
        /// </summary>
        private GamebookPortalSession _session;
        /// <summary>
        /// Only one timer is tracked, so a second ListAllAvailableBooks call replaces the first
        /// call's timeout.
        /// </summary>
        private Coroutine _timeoutCoroutine;
        private float _timeout;

        public IEnumerable<Book> Books { get; private set; }

        public GamebookBookLoader(
            LoginController loginController,
            JsonDeserializerGroup<IEnumerable<Book>> gamebookBookDeserializerGroup,
            float timeout)
        {
            _loginController = loginController;
            _gamebookBookDeserializerGroup = gamebookBookDeserializerGroup;
            _timeout = timeout;
        }

        public IPromise<IEnumerable<Book>> ListAllAvailableBooks()
        {
            // Created before login so that the second Then can hand it back; the caller's promise
            // then settles when the request or the timeout does.
            var result = new Promise<IEnumerable<Book>>();

            Action<string> onFail = (error) =>
            {
                result.Reject(new Exception(error));
            };

            Action requestEpisodesTask = () =>
            {
                UnityRuntime.StartCoroutine(ListAllAvailableBooksAsync(result));
                StartTimeout(onFail);
            };

            // If login rejects, the chain rejects and neither the request nor the timer is
            // started.
            return LoginAsync().Then(() =>
            {
                requestEpisodesTask();
            }).Then(() =>
            {
                return result;
            });
        }

        private IEnumerator ListAllAvailableBooksAsync(Promise<IEnumerable<Book>> promise)
        {
            if (_session == null)
            {
                promise.Reject(new Exception("Null session in ListAllAvailableBooksAsync()"));
                yield break;
            }

            var url = _session.Url + _graphQlUriPath;
            // JSON request body wrapping the GraphQL query; each project is asked for its id,
            // type, name and export targets.
            var query = @"{
               ""query"": ""query fetchAllProjects { projects { _id, type, name, exportTargets { _id, name, type, body, exportUrl } } }""
            }";

            var postData = System.Text.Encoding.UTF8.GetBytes(query);
            // Supplying post data makes WWW send a POST; the session cookie travels in the headers
            // built by the helper.
            var www = new WWW(url, postData, GamebookPortalHelper.GetRequestHeaders(_session.Cookie));

            yield return www;

            // An empty result means neither a transport error nor an error reported in the
            // response body.
            var error = GetGamebookPortalError(www);
            if (String.IsNullOrEmpty(error))
            {
                Books = ReadListBooksResponse(www.text);
                promise.Resolve(Books);
            }
            else
            {
                promise.Reject(new Exception("Error requesting episode list: " + error));
            }

            // Runs after both success and failure, so a settled request stops its timer.
            CancelTimeout();
        }

        private IEnumerator WaitForTimeoutAsync(Action<string> onTimeout)
        {
            yield return new WaitForSeconds(_timeout);

            if (onTimeout != null)
            {
                onTimeout("Timeout");
            }
        }

        private void StartTimeout(Action<string> onTimeout)
        {
            CancelTimeout();
            _timeoutCoroutine = UnityRuntime.StartCoroutine(WaitForTimeoutAsync(onTimeout));
        }

        private void CancelTimeout()
        {
            if (_timeoutCoroutine != null)
            {
                UnityRuntime.StopCoroutine(_timeoutCoroutine);
                _timeoutCoroutine = null;
            }
        }

        private int GetExportTargetCount(JToken projects)
        {
            // Sums the exportTargets array sizes over all projects, e.g. projects with 2 and 3
            // targets give 5.
            return projects.Aggregate(0, (total, next) => total += next.Value<JArray>("exportTargets").Count);
        }

        private IEnumerable<Book> ReadListBooksResponse(string response)
        {
            // Expects a body of the form {"data":{"projects":[...]}}.
            var responseTokens = JToken.Parse(response);
            var responseData = responseTokens.Value<JObject>("data");
            var projects = responseData.Value<JArray>("projects");
            var projectCount = projects.Count;

            // The project count is only the initial capacity, since one project can yield several
            // books.
            var books = new List<Book>(projectCount);
            foreach (var project in projects)
            {
                // A project the deserializer group returns null for contributes no books.
                var deserializedBooks = _gamebookBookDeserializerGroup.FromJson(project);
                if (deserializedBooks != null)
                {
                    books.AddRange(deserializedBooks);
                }
            }

            return books;
        }

        private void Login(Action<GamebookPortalSession, string> onFinish)
        {
            _loginController.StartLogin(onFinish);
        }

        private IPromise LoginAsync()
        {
            // An existing session skips the login entirely.
            if (_session != null)
            {
                return Promise.Resolved();
            }

            var result = new Promise();

            Login((session, error) =>
            {
                // Success needs both an empty error and a session; otherwise the promise rejects
                // with the error text.
                if (String.IsNullOrEmpty(error) && session != null)
                {
                    _session = session;
                    result.Resolve();
                }
                else
                {
                    result.Reject(new Exception("Login error: " + error));
                }
            });

            return result;
        }

        private string GetGamebookPortalError(WWW www)
        {
            // A transport error takes precedence over any error text in the response body.
            if (!String.IsNullOrEmpty(www.error))
            {
                return www.error;
            }

            return GamebookPortalHelper.ReadErrorFromResponse(www.text);
        }
    }
}
