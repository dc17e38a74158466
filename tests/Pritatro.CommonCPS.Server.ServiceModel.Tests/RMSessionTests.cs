/*
 * Checks what RMSession does when its callback channel closes or faults. It is expected to call
 * SubscriberRemove with its own subscriber, but only when it was created with needCallback true,
 * and after that to call ChannelUnavailable with its session id. The log records the order of
 * these callbacks.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.CommonCPS.Server.ServiceModel;
using Pritatro.CommonCPS.Server.ServiceModel.CallBack;
using Xunit;

namespace Pritatro.CommonCPS.Server.ServiceModel.Tests
{
    public class RMSessionTests
    {
        /// <summary>
        /// Synchronous open and close do nothing, so Open and Close only move the channel's state.
        /// The async Begin methods throw because no test uses them, and SetFaulted exposes the
        /// protected Fault so a test can reach the Faulted state.
        /// </summary>
        private class CallbackChannel : CommunicationObject, IServerCallback
        {
            public void SetFaulted() { Fault(); }
            protected override TimeSpan DefaultCloseTimeout { get { return TimeSpan.FromSeconds(1); } }
            protected override TimeSpan DefaultOpenTimeout { get { return TimeSpan.FromSeconds(1); } }
            protected override void OnAbort() { }
            protected override void OnClose(TimeSpan timeout) { }
            protected override void OnOpen(TimeSpan timeout) { }
            protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
            protected override void OnEndClose(IAsyncResult result) { }
            protected override void OnEndOpen(IAsyncResult result) { }
        }

        private class Subscriber : RMEventSubscriberBase
        {
            public override void FireEvent(List<ServerEventInfo> events) { }
        }

        /// <summary>
        /// The channel is opened before the session is built. Subscriber and both callbacks are
        /// assigned afterwards, so the expected log entries show that the session reads them when
        /// the channel event fires.
        /// </summary>
        private static RMSession Open(CallbackChannel channel, bool needCallback, List<string> log)
        {
            channel.Open();
            var session = new RMSession("client", "s1", channel, new ClientInfo(), needCallback);
            session.Subscriber = new Subscriber();
            // Comparing with session.Subscriber tells whether the session removed its own
            // subscriber or some other one.
            session.SubscriberRemove = s => log.Add(s == session.Subscriber ? "subscriber removed" : "other removed");
            session.ChannelUnavailable = id => log.Add("unavailable " + id);
            return session;
        }

        [Fact]
        public void ChannelClosed_RemovesSubscriberThenReportsUnavailable()
        {
            var log = new List<string>();
            var channel = new CallbackChannel();
            Open(channel, true, log);

            // Closing is expected to log the removal first and the unavailable report second.
            channel.Close();

            Assert.Equal(new[] { "subscriber removed", "unavailable s1" }, log);
        }

        [Fact]
        public void ChannelFaulted_WithoutSubscription_OnlyReportsUnavailable()
        {
            var log = new List<string>();
            var channel = new CallbackChannel();
            Open(channel, false, log);

            // With needCallback false, a fault is expected to log only the unavailable report.
            channel.SetFaulted();

            Assert.Equal(new[] { "unavailable s1" }, log);
        }
    }
}
