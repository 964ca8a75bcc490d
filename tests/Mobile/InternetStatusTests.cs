/*
 * Checks that a UrlPoller reports reachability changes for a local HTTP endpoint. An HttpListener
 * on a free loopback port answers with 200, and the test waits for a true StatusChanged event. It
 * then closes the server and waits for a false event. RunUntil pumps engine frames so the poller's
 * timed work can run.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using ZALVITIX.Mobile.Networking;

namespace Tests.Mobile
{
    public class InternetStatusTests : EngineTest
    {
        /// <summary>
        /// Pumps up to 500 frames with a 10 ms sleep after each, roughly five seconds of wall time.
        /// It returns the condition's final value, so a timeout surfaces as a failed assertion
        /// rather than a hang.
        /// </summary>
        private static bool RunUntil(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Engine.Frame();
                Thread.Sleep(10);
            }
            return condition();
        }

        [Fact]
        public void Poller_ReportsWhenTheUrlBecomesReachableAndWhenItIsLost()
        {
            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so
            // that HttpListener can take that port for its URL prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            server.BeginGetContext(Answer, server);

            var changes = new List<bool>();
            var poller = new UrlPoller(1000, 0.2f, new[] { url });
            poller.StatusChanged += changes.Add;
            poller.StartPolling();

            Assert.True(RunUntil(() => changes.Count == 1));
            Assert.True(changes[0]);
            Assert.True(poller.IsConnectedToUrl);

            server.Close();
            Assert.True(RunUntil(() => changes.Count == 2));
            Assert.False(changes[1]);
            poller.StopPolling();
        }

        /// <summary>
        /// Answers each request with 200 and re-arms BeginGetContext for the next poll. Once the
        /// server is closed, EndGetContext throws and the chain ends in the catch.
        /// </summary>
        private static void Answer(IAsyncResult result)
        {
            var server = (HttpListener)result.AsyncState;
            try
            {
                var context = server.EndGetContext(result);
                context.Response.StatusCode = 200;
                context.Response.Close();
                server.BeginGetContext(Answer, server);
            }
            catch (Exception)
            {
                // closed
            }
        }
    }
}
