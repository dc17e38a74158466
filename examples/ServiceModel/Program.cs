/*
 * Sets up one host-side session around an in-process callback channel, closes that channel, then
 * checks a sequence of job/cruncher status transitions against JobStateHandler, starting from the
 * state that JobStateHandler.Init produces. The session's ChannelUnavailable callback removes the
 * session from the local table by its id, so the session has to be in the table before the channel
 * is closed. The transition loop carries the current pair of statuses from one argument to the
 * next and replaces it only on an allowed step.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.CommonCPS.Server.ServiceModel;
using Pritatro.CommonCPS.Server.ServiceModel.CallBack;

namespace ServiceModelExample
{
    /// <summary>
    /// The hosting server's part: keeps a session table for one client whose callback channel
    /// closes, then walks a job through Init and the transitions given on the command line.
    /// Usage: ServiceModel.exe JobType [jobStatus/cruncherStatus ...]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The client's end of the duplex callback channel, as the host sees it.
        /// </summary>
        private class CallbackChannel : CommunicationObject, IServerCallback
        {
            /// <summary>
            /// Open() and Close() called without a timeout pass these defaults to OnOpen and
            /// OnClose, which ignore them, so the channel moves from Created to Opened to Closed
            /// with no I/O.
            /// </summary>
            protected override TimeSpan DefaultCloseTimeout { get { return TimeSpan.FromSeconds(1); } }
            protected override TimeSpan DefaultOpenTimeout { get { return TimeSpan.FromSeconds(1); } }
            protected override void OnAbort() { }
            protected override void OnClose(TimeSpan timeout) { }
            protected override void OnOpen(TimeSpan timeout) { }
            /// <summary>
            /// Only the synchronous Open and Close paths are usable on this channel; BeginOpen or
            /// BeginClose would surface this exception.
            /// </summary>
            protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
            protected override void OnEndClose(IAsyncResult result) { }
            protected override void OnEndOpen(IAsyncResult result) { }
        }

        private class EventSubscriber : RMEventSubscriberBase
        {
            public override void FireEvent(List<ServerEventInfo> events)
            {
                Console.WriteLine("fire " + events.Count + " events");
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: ServiceModel.exe JobType [jobStatus/cruncherStatus ...]");
                return 2;
            }

            // Session table of the host, keyed by session id.
            var sessions = new Dictionary<string, RMSession>();
            var channel = new CallbackChannel();
            channel.Open();
            var session = new RMSession(Guid.NewGuid().ToString(), "session-1", channel, new ClientInfo(), true);
            session.Subscriber = new EventSubscriber();
            session.SubscriberRemove = subscriber => Console.WriteLine("subscriber removed");
            session.ChannelUnavailable = sessionId =>
            {
                sessions.Remove(sessionId);
                Console.WriteLine("session " + sessionId + " removed, " + sessions.Count + " left");
            };
            sessions.Add(session.SessionInfo.SessionId, session);
            Console.WriteLine("session " + session.SessionInfo.SessionId + " opened");
            channel.Close();

            JobStatus jobStatus;
            CruncherStatus cruncherStatus;
            // Enum.Parse accepts a member name or a numeric string and throws ArgumentException on
            // anything else; nothing catches it, so the process ends without printing the usage
            // text.
            JobStateHandler.Init((JobType)Enum.Parse(typeof(JobType), args[0]), DateTime.UtcNow, out jobStatus, out cruncherStatus);
            Console.WriteLine("init " + jobStatus + "/" + cruncherStatus);

            for (int i = 1; i < args.Length; i++)
            {
                // Each argument must have the form job/cruncher; without a slash parts[1] does not
                // exist and the indexing throws, and anything after a second slash is ignored.
                var parts = args[i].Split('/');
                var newJobStatus = (JobStatus)Enum.Parse(typeof(JobStatus), parts[0]);
                var newCruncherStatus = (CruncherStatus)Enum.Parse(typeof(CruncherStatus), parts[1]);
                bool allowed = JobStateHandler.IsStatusAllowed(jobStatus, cruncherStatus, newJobStatus, newCruncherStatus);
                Console.WriteLine(jobStatus + "/" + cruncherStatus + " -> " + args[i] + ": " + (allowed ? "allowed" : "refused"));
                // A refused step leaves the pair unchanged, so with the arguments X a/b c/d and
                // a/b refused, c/d is checked against the state from Init, not against a/b.
                if (allowed)
                {
                    jobStatus = newJobStatus;
                    cruncherStatus = newCruncherStatus;
                }
            }
            return 0;
        }
    }
}
