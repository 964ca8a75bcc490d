/*
 * Logs in to a portal by posting a GraphQL login mutation to TargetUrl plus /graphql. On success
 * it builds a GamebookPortalSession whose cookie header is SESSION_ID= followed by the returned
 * hash. StartLogin stores the completion callback, then either logs in with the given data or
 * raises LoginGuiRequested so a UI can supply the data and call Login. Results reach both the
 * stored callback and the LoginSucceeded or LoginFailed events. Only one request may be in flight
 * at a time, and the flag that enforces this is cleared in the completion wrapper.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Core.Authentication
{
    public class LoginController
    {
        private const string EmptyCookieHeaderError = "Empty cookie in login response";

        private System.Action<GamebookPortalSession, string> _onFinishLoginCallback;

        private bool _isLoginRequestInProgress = false;

        public event Action<GamebookPortalSession> LoginSucceeded;
        public event Action<string> LoginFailed;
        public event Action LoginGuiRequested;

        /// <summary>
        /// The callback is stored first because Login's completion wrapper calls it, including for
        /// a later Login call made after LoginGuiRequested.
        /// </summary>
        public void StartLogin(Action<GamebookPortalSession, string> onFinish, GamebookPortalLoginData loginData = null)
        {
            _onFinishLoginCallback = onFinish;
            
            if (loginData != null)
            {
                Login(loginData);
            }
            else
            {
                LoginGuiRequested?.Invoke();
            }
        }
        
        public void Login(GamebookPortalLoginData loginData)
        {
            if (_isLoginRequestInProgress)
            {
                Debug.LogError("Login request already in progress.");
                return;
            }

            _isLoginRequestInProgress = true;
            var onFinish = new Action<GamebookPortalSession, string>((session, error) =>
            {
                _onFinishLoginCallback(session, error);
                _isLoginRequestInProgress = false;
            });
            LoginAsync(loginData, onFinish);
        }
        
        private void LoginAsync(GamebookPortalLoginData loginData, Action<GamebookPortalSession, string> onFinish)
        {
            var headers = new Dictionary<string, string>
            {
                {"content-type", "application/json"}
            };

            // The escaped values are inserted without surrounding quotes, so ToString is relied on
            // to return a complete, quoted JSON string literal.
            var escapedUsername = JsonConvert.ToString(loginData.Username);
            var escapedPassword = JsonConvert.ToString(loginData.Password);
            // The doubled braces in the interpolated part are literal braces, closing the
            // variables object and then the whole body.
            var bodyStr = "{\"query\":\"mutation resolveLogin($username: String!, $password: String!) { login(username: $username, password: $password) { _id, hash } }\"" +
                          $",\"variables\":{{\"username\":{escapedUsername},\"password\":{escapedPassword}}}}}";

            byte[] bodyRaw = Encoding.UTF8.GetBytes(bodyStr);
            
            var targetUrl = loginData.TargetUrl;
            var www = new WWW(targetUrl + "/graphql", bodyRaw, headers);
            WWWRunner.RunWWW(www, () => {
                // On a transport error the callback runs before LoginFailed; on the other paths
                // the event is raised first.
                if (!string.IsNullOrEmpty(www.error))
                {
                    onFinish?.Invoke(null, www.error);
                    OnLoginFail(www.error);
                    return;
                }
                
                GamebookPortalSession session = null;
                
                string error;
                string sessionId = null;
                try
                {
                    // Any exception thrown while parsing or reading tokens is caught below, and
                    // its message becomes the error text.
                    error = GetError(www.text);
                    if (error == null)
                    {
                        sessionId = GetSessionLoginHash(www.text);
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                if (error == null)
                {
                    var cookieHeader = "SESSION_ID=" + sessionId;
                    session = new GamebookPortalSession(targetUrl, cookieHeader);
                    OnLoginSuccess(session);
                    onFinish(session, error);
                }
                else
                {
                    OnLoginFail(error);
                    onFinish(null, error);
                }
            });
        }

        private void OnLoginSuccess(GamebookPortalSession session)
        {
            LoginSucceeded?.Invoke(session);
        }

        private void OnLoginFail(string error)
        {
            LoginFailed?.Invoke(error);
        }

        private string GetError(string jsonResponse)
        {
            var rootToken = JToken.Parse(jsonResponse);
            if (rootToken == null)
            {
                return null;
            }

            // Returns null only when there is no errors array; an array whose entries lack
            // messages gives an empty string, which the caller still treats as a failure.
            var errors = rootToken.Value<JArray>("errors");
            if (errors == null)
            {
                return null;
            }
            
            var stringBuilder = new StringBuilder();
            foreach (var error in errors)
            {
                var msg = error.Value<string>("message");
                if (msg != null)
                {
                    // Each message is followed by a newline, so two errors give two lines.
                    stringBuilder.AppendLine(msg);
                }
            }

            return stringBuilder.ToString();
        }
        
        private string GetSessionLoginHash(string jsonResponse)
        {
            // Expected Response:
            // {
            //     "data":{
            //         "login":{
            //             "_id":"<user-id>",
            //             "hash":"<session-hash>"
            //         }
            //     }
            // }
            var rootToken = JToken.Parse(jsonResponse);
            var dataToken = rootToken.Value<JToken>("data");
            var loginToken = dataToken.Value<JToken>("login");
            var hash = loginToken.Value<string>("hash");
            return hash;
        }
    }
}
