/*
 * Tests of the admin backend request layer: requests built by AdminBackendRequestFactory go
 * through RemoteApiRequestSender to an in-process AdminBackendServer. The constructor makes that
 * server current with set store properties, and Dispose clears it and fails the test if the engine
 * caught any exception. The Provider stub lets a test switch availability and authentication by
 * hand. The DevicePush stub acts as the device's push service and hands out a fixed token one
 * frame after it is activated. The push test drives registration and deregistration only through
 * the settings' on/off flag.
 */
using System;
using System.Collections.Generic;
using AdminServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.GameSparks;
using ZALVITIX.Mobile.PushNotifications;

namespace Tests.Mobile
{
    /// <summary>
    /// The admin backend request layer: AdminBackendRequestFactory's requests sent through
    /// RemoteApiRequestSender to the admin backend stand-in.
    /// </summary>
    public class AdminBackendTests : EngineTest
    {
        private readonly AdminBackendServer _backend = new AdminBackendServer();
        private readonly AdminBackendRequestFactory _factory = new AdminBackendRequestFactory();

        public AdminBackendTests()
        {
            _backend.StoreProperties = JObject.Parse("{\"Wallet\":{\"SignupKeys\":3,\"SignupDiamonds\":7,\"KeySoftCap\":5},\"Book\":{\"EventModifiers\":[]},\"Premium\":{}}");
            AdminBackendServer.Current = _backend;
        }

        public override void Dispose()
        {
            AdminBackendServer.Current = null;
            // Checked in Dispose, so every test in this class fails on any exception the engine
            // caught.
            Assert.Empty(Engine.CaughtExceptions);
            base.Dispose();
        }

        /// <summary>
        /// Starts unavailable and unauthenticated. Each setter raises its event, which lets the
        /// sender react to the change.
        /// </summary>
        private class Provider : IRemoteApiProvider
        {
            public bool IsAvailable { get; private set; }
            public bool IsAuthenticated { get; private set; }
            public event Action<bool> ChangedAvailability;
            public event Action Authenticated;

            public void SetAvailable(bool value)
            {
                IsAvailable = value;
                ChangedAvailability?.Invoke(value);
            }

            public void Authenticate()
            {
                IsAuthenticated = true;
                Authenticated?.Invoke();
            }
        }

        [Fact]
        public void Sender_QueuesRequestsUntilTheProviderIsAvailableAndAuthenticated()
        {
            var provider = new Provider();
            var sender = new RemoteApiRequestSender(provider);
            var responses = new List<IRemoteApiResponse>();
            // Sent before the provider is available or authenticated, so the request has to wait
            // in the sender.
            sender.Send(_factory.CreateGenerateKeysRequest(4), responses.Add);
            provider.Authenticate();
            sender.Send(_factory.CreateRefreshWalletRequest(), responses.Add);
            Engine.RunFor(1);
            // After authentication and a second of running, still nothing has reached the backend,
            // because the provider isn't available yet.
            Assert.Empty(_backend.Events);

            provider.SetAvailable(true);
            Assert.True(Engine.RunUntil(() => responses.Count == 2, 10));
            // Once the provider is available, both queued requests go out in the order they were
            // sent.
            Assert.Equal(new[] { "WALLET_GenerateKeys", "WALLET_Refresh" }, _backend.Events.ConvertAll(e => e.Key));
            Assert.All(responses, r => Assert.False(r.HasErrors));
            // The wallet refresh response carries a "mutations" entry.
            Assert.NotNull(JToken.Parse(responses[1].JsonString)["mutations"]);
        }

        [Fact]
        public void Request_WithoutABackend_IsAConnectionError()
        {
            // With no current backend, the request through GameSparksServer has nowhere to go.
            AdminBackendServer.Current = null;
            IRemoteApiResponse response = null;
            new RemoteApiRequestSender(new GameSparksServer()).Send(_factory.CreateRefreshWalletRequest(), r => response = r);
            Assert.True(Engine.RunUntil(() => response != null, 10));
            Assert.True(response.IsConnectionErrorResponse);
            Assert.True(response.HasErrors);
        }

        /// <summary>The device's push service: hands out its token once listening starts.</summary>
        private class DevicePush : IPushNotificationRegistrationController, IPushNotificationRegistrationListener
        {
            public bool IsRegistered { get; private set; }
            public event Action<byte[]> GotDeviceToken;

            public void Register()
            {
                IsRegistered = true;
            }

            public void Deregister()
            {
                IsRegistered = false;
            }

            public void SetActive(bool value)
            {
                if (value)
                {
                    // The token is raised on the next frame and not inside SetActive.
                    Engine.RunNextFrame(() => GotDeviceToken?.Invoke(new byte[] { 0x0A, 0xFF }));
                }
            }
        }

        [Fact]
        public void PushRegistration_RegistersWithTheBackendAndDeregisters()
        {
            var sender = new RemoteApiRequestSender(new GameSparksServer());
            var device = new DevicePush();
            var settings = new PushNotificationSettings();
            var controller = new RemotePushNotificationRegistrationController(device,
                new AdminBackendPushNotificationRegistrator(_factory, sender),
                new AdminBackendPushNotificationDeregistrator(_factory, sender),
                device, settings);

            // Turning push notifications on is the only trigger. The controller then registers the
            // device and passes its token to the backend.
            settings.PushNotificationsIsOn = true;
            Assert.True(Engine.RunUntil(() => controller.IsRegistered, 10));
            var registration = Assert.Single(_backend.PushRegistrations);
            // The two token bytes reach the backend as "0A-FF". The registration ID the backend
            // returns is kept in PlayerPrefs.
            Assert.Equal("0A-FF", registration.Value);
            Assert.Equal(registration.Key, PlayerPrefs.GetString(PushNotificationUtils.PlayerPrefsKeyRemoteRegistrationID));

            // Turning push notifications off removes the registration from the backend and
            // deregisters the device.
            settings.PushNotificationsIsOn = false;
            Assert.True(Engine.RunUntil(() => !controller.IsRegistered, 10));
            Assert.Empty(_backend.PushRegistrations);
            Assert.False(device.IsRegistered);
        }
    }
}
