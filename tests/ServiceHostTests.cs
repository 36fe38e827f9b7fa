/*
 * Tests open the Pronounce host through Program.Open and call it over net.tcp duplex channels, one
 * Client per session, each of which queues the events it receives. xUnit makes a fresh instance
 * for each test, so each test clears the static subscriber list, copies echo to the activation
 * program path and aborts the host at the end. Subscribe polls the static list for up to five
 * seconds until the new client appears in it.
 */
extern alias ServiceHost;

using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Pronounce = ServiceHost::Pronounce;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Against the host as its start opens it; the program that it starts is a copy of echo.
    /// </summary>
    public sealed class ServiceHostTests : IDisposable
    {
        private readonly System.ServiceModel.ServiceHost host;

        public ServiceHostTests()
        {
            // The list is static, so earlier tests would otherwise skew its count.
            ServiceHost::PronounceService.clientCallbacks.Clear();
            // The copy overwrites any file already there. Echo writes its arguments back as one
            // line of output.
            File.Copy("/bin/echo", ConfigurationManager.AppSettings["ActivationProgramPath"], true);
            // With no context current, the host captures none when it opens.
            SynchronizationContext.SetSynchronizationContext(null);
            this.host = ServiceHost::Program.Open();
        }

        public void Dispose()
        {
            // Abort ends at once, without waiting on sessions that are still open.
            this.host.Abort();
        }

        [Fact]
        public void SubscribedClientReceivesEachLineOfTheStartedProgram()
        {
            using (Client client = Subscribe())
            {
                // A program that starts gives an empty reply, and its output arrives as an event.
                Assert.Equal(string.Empty, client.Service.ProcessRequest("first line"));

                Assert.Equal("first line", client.NextEvent());
            }
        }

        [Fact]
        public void ProcessRequestGivesTheErrorTextWhenTheProgramCannotStart()
        {
            File.Delete(ConfigurationManager.AppSettings["ActivationProgramPath"]);
            using (Client client = Subscribe())
            {
                // Deleting the program makes the reply an error text, which is expected to contain
                // "activation-program".
                Assert.Contains("activation-program", client.Service.ProcessRequest("request"));
            }
        }

        [Fact]
        public void UnsubscribedClientGetsNoMoreEventsAndTheLastToLeaveStartsTheLocalLicenceCommand()
        {
            using (Client staying = Subscribe())
            using (Client leaving = Subscribe())
            {
                leaving.Service.UnsubscribeToEvents();
                staying.Service.ProcessRequest("after");
                Assert.Equal("after", staying.NextEvent());
                // After five seconds with no event, NextEvent gives null.
                Assert.Null(leaving.NextEvent());

                // A second unsubscribe of the same client must not fail. After it, staying is the
                // last client, and its leaving is expected to trace the locallicense line within
                // two seconds.
                leaving.Service.UnsubscribeToEvents();
                var trace = Harness.CaptureTrace(() =>
                {
                    staying.Service.UnsubscribeToEvents();
                    Thread.Sleep(2000);
                });

                Assert.Contains(trace, line => line.Contains("@@INCOMING DATA locallicense to 0 clients"));
            }
        }

        [Fact]
        public void ClientWhoseChannelFailedIsDroppedWhileTheOthersGetTheEvent()
        {
            using (Client staying = Subscribe())
            using (Client failed = Subscribe())
            {
                // This breaks the failed client's channel before the event is sent.
                failed.Factory.Abort();
                Thread.Sleep(1000);

                staying.Service.ProcessRequest("event");

                Assert.Equal("event", staying.NextEvent());
                // The broken callback is expected to be dropped, leaving one entry within ten
                // seconds.
                SpinWait.SpinUntil(() => ServiceHost::PronounceService.clientCallbacks.Count == 1, 10000);
                Assert.Single(ServiceHost::PronounceService.clientCallbacks);
            }
        }

        private static Client Subscribe()
        {
            Client client = new Client();
            int subscribed = ServiceHost::PronounceService.clientCallbacks.Count;
            client.Service.SubscribeToEvents();
            SpinWait.SpinUntil(() => ServiceHost::PronounceService.clientCallbacks.Count > subscribed, 5000);
            return client;
        }

        /// <summary>
        /// Callbacks run on the channel's own threads instead of being posted to a context.
        /// </summary>
        [CallbackBehavior(UseSynchronizationContext = false)]
        private sealed class Client : Pronounce.IPronounceCallback, IDisposable
        {
            internal readonly DuplexChannelFactory<Pronounce.IPronounceSvc> Factory;

            internal readonly Pronounce.IPronounceSvc Service;

            private readonly BlockingCollection<string> events = new BlockingCollection<string>();

            internal Client()
            {
                this.Factory = new DuplexChannelFactory<Pronounce.IPronounceSvc>(new InstanceContext(this), new NetTcpBinding(SecurityMode.None), ConfigurationManager.AppSettings["ServiceAddress"]);
                this.Service = this.Factory.CreateChannel();
            }

            public void OnEvent(string resource)
            {
                this.events.Add(resource);
            }

            /// <summary>
            /// The next event, or null when none comes within five seconds
            /// </summary>
            internal string NextEvent()
            {
                string resource;
                // This waits up to 5000 ms for an event.
                return this.events.TryTake(out resource, 5000) ? resource : null;
            }

            public void Dispose()
            {
                this.Factory.Abort();
            }
        }
    }
}
