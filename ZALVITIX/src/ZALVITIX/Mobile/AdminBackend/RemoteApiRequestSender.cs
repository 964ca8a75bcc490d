/*
 * Sends API requests immediately when the provider is both authenticated and available, and
 * otherwise queues them until the provider's events show that both conditions hold.
 * CheckPendingTasks drains the queue in the order requests arrived. Each queued action checks
 * authentication again at send time, and if that fails it answers the callback with a
 * NotAuthenticatedResponse instead of sending, so a callback still gets a response when
 * authentication is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Mobile.AdminBackend
{
    public class RemoteApiRequestSender : IRemoteApiRequestSender
    {
        private Queue<Action> _pendingTasks;
        private readonly IRemoteApiProvider _remoteApiProvider;

        public RemoteApiRequestSender(IRemoteApiProvider remoteApiProvider)
        {
            _pendingTasks = new Queue<Action>();
            _remoteApiProvider = remoteApiProvider;
            _remoteApiProvider.ChangedAvailability += OnRemoteApiAvailable;
            _remoteApiProvider.Authenticated += OnRemoteApiAuthenticated;
        }

        public void Send(IRemoteApiRequest request, Action<IRemoteApiResponse> callback)
        {
            // The request is wrapped as an action so it can be run now or stored in the queue
            // unchanged.
            Action requestAction = () => { SendRequest(request, callback); };
            RunOrQueueRequest(requestAction);
        }

        private void SendRequest(IRemoteApiRequest request, Action<IRemoteApiResponse> callback)
        {
            if (_remoteApiProvider.IsAuthenticated)
            {
                Debug.LogFormat("{0}: Sending request: {1}", GetType().Name, request);
                request.Send(response =>
                {
                    Debug.LogFormat("{0}: {1} Response: {2}", GetType().Name, request, response.JsonString);
                    callback.Invoke(response);
                });
            }
            else
            {
                Debug.LogFormat("{0}: {1} Request: Couldn't make request because authentication failed", GetType().Name, request);
                callback.Invoke(
                    NotAuthenticatedResponse.WithMessage(
                        $"Remote API provider {_remoteApiProvider} not authenticated"));
            }
        }

        private void RunOrQueueRequest(Action request)
        {
            // Both conditions must hold: an authenticated but unavailable provider still queues
            // the request.
            if (_remoteApiProvider.IsAuthenticated && _remoteApiProvider.IsAvailable)
            {
                request.Invoke();
            }
            else
            {
                _pendingTasks.Enqueue(request);
            }
        }

        private void OnRemoteApiAvailable(bool available)
        {
            Debug.LogFormat("{0}: Is {1}available", GetType().Name, !available ? "not " : string.Empty);
            // Becoming unavailable does nothing here; queued work waits for a later notification
            // with both conditions true.
            if (available && _remoteApiProvider.IsAuthenticated)
            {
                CheckPendingTasks();
            }
        }

        private void OnRemoteApiAuthenticated()
        {
            // Authentication alone is not enough, because CheckPendingTasks also requires
            // availability.
            CheckPendingTasks();
        }

        private void CheckPendingTasks()
        {
            if (_remoteApiProvider.IsAvailable && _remoteApiProvider.IsAuthenticated && _pendingTasks.Count > 0)
            {
                // Queued actions call SendRequest directly, so running them never puts them back
                // on the queue.
                while (_pendingTasks.Count > 0)
                {
                    _pendingTasks.Dequeue().Invoke();
                }
            }
        }
    }
}
