/*
 * These tests run a RecordingDuration server and a client in one process through Loopback,
 * disposed at the end of each test. They check that calls and their arguments reach the server's
 * objects unchanged, and that results come back. They also check that one server object maps to
 * one shared proxy until released, that a dropped proxy frees its stub, and that custom brokers
 * build the stubs and proxies. The last test checks that Disconnect and UnregisterServer make
 * later calls fail with the connection-lost error.
 */
using System;
using System.Runtime.CompilerServices;
using Ixvera.IFace.DurationI;
using Ixvera.Proglibs.Ipc2;
using Xunit;

namespace DurationI.Tests
{
    public class JobTests
    {
        [Fact]
        public void WholeJobReachesTheServerAndItsResultComesBack()
        {
            using var loopback = new Loopback();
            var media = new Media { Name = "A4", Type = "plain", IsTab = true, Width = 210, Length = 297, Weight = 80, ColorName = "white", PunchCount = 2, CycleLength = 3 };
            var staples = new StapleSettings { NumberOfStaples = 2, StaplePosition = StaplePosition.LeftEdge };
            var trim = new TrimSettings { Trimming = Trimming.ThreeWay, TrimWidth = 5, TrimHeight = 7 };

            IJobDuration job = loopback.Client.RegisterClient().CreateJobDuration(3, true);
            job.OpenDeliver(1, FaceOrientation.FaceOrientationDown);
            job.AddSheet(media, "duplex", FeedingDirection.ShortEdge, "tray 1", true, false, 4, PunchType.PunchingTwo, FoldType.FoldingZFold, true, false);
            job.AddSheet(media, "simplex", FeedingDirection.LongEdge, "tray 2", false, true, 5, PunchType.PunchingNone, FoldType.FoldingNone, false, true);
            job.CloseDeliver("stacker", staples, trim);

            // RecordingJob returns 1000 plus its recorded calls. Those are CreateJobDuration,
            // OpenDeliver, two AddSheet and CloseDeliver, so 5 calls give 1005.
            Assert.Equal(1005, job.CalculateDuration());
            // The expected arguments are the client's own Media, StapleSettings and TrimSettings,
            // while the server holds the ones it received. The match therefore rests on those
            // types comparing by their fields.
            Assert.Equal(new[]
            {
                ("CreateJobDuration", new object[] { 3, true }),
                ("OpenDeliver", new object[] { 1, FaceOrientation.FaceOrientationDown }),
                ("AddSheet", new object[] { media, "duplex", FeedingDirection.ShortEdge, "tray 1", true, false, 4, PunchType.PunchingTwo, FoldType.FoldingZFold, true, false }),
                ("AddSheet", new object[] { media, "simplex", FeedingDirection.LongEdge, "tray 2", false, true, 5, PunchType.PunchingNone, FoldType.FoldingNone, false, true }),
                ("CloseDeliver", new object[] { "stacker", staples, trim }),
            }, loopback.Server.Session.Jobs[0].Calls);
        }

        [Fact]
        public void CloneHandsTheServerTheJobBehindTheProxy()
        {
            using var loopback = new Loopback();
            IDurationSession session = loopback.Client.RegisterClient();
            IJobDuration job = session.CreateJobDuration(2, false);

            IJobDuration clone = session.CloneJobDuration(job);

            // The server's session received the RecordingJob itself, not a proxy to it.
            Assert.Same(loopback.Server.Session.Jobs[0], loopback.Server.Session.ClonedFrom);
            // The clone is a separate server job, so the client gets a separate proxy.
            Assert.NotSame(job, clone);
        }

        [Fact]
        public void UpdateCopiesAndUnregisterClientReachTheServer()
        {
            using var loopback = new Loopback();
            IJobDuration job = loopback.Client.RegisterClient().CreateJobDuration(1, true);

            job.UpdateCopies(7, false);
            loopback.Client.UnregisterClient();

            // GetRange(1, 1) skips entry 0, which is the CreateJobDuration record.
            Assert.Equal(new[] { ("UpdateCopies", new object[] { 7, false }) }, loopback.Server.Session.Jobs[0].Calls.GetRange(1, 1));
            Assert.Equal(1, loopback.Server.Unregistered);
        }

        [Fact]
        public void SameObjectGivesSameProxyUntilReleased()
        {
            using var loopback = new Loopback();
            IDurationSession session = loopback.Client.RegisterClient();
            // RecordingDuration hands back the same session every time. The client therefore gets
            // the same proxy, now holding two references.
            Assert.Same(session, loopback.Client.RegisterClient());

            // The release sends both references, so the server drops the session's stub.
            ((IProxy)session).ReleaseReferences();

            // Once the stub is gone, the same session object gets a new stub and thus a new proxy.
            Assert.NotSame(session, loopback.Client.RegisterClient());
            // The old proxy still names the dropped stub, so its call ends in the connection-lost
            // error.
            AssertConnectionLost(() => session.CreateJobDuration(1, true));
        }

        [Fact]
        public void DroppedProxyReleasesItsStub()
        {
            using var loopback = new Loopback();
            // The proxy is made inside a non-inlined method so no local here keeps it reachable.
            // The collection then finalizes it, the finalizer releases its stub, and the next
            // RegisterClient gets a new stub id.
            int stubId = DropSessionProxy(loopback.Client);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.NotEqual(stubId, ((IProxy)loopback.Client.RegisterClient()).StubId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static int DropSessionProxy(IDuration duration)
        {
            return ((IProxy)duration.RegisterClient()).StubId;
        }

        [Fact]
        public void CustomBrokersMakeTheStubsAndProxies()
        {
            var server = new RecordingDuration();
            var serverBrokers = new RecordingBroker();
            var clientBrokers = new RecordingBroker();
            DurationConnector.RegisterServerUsingBrokers(server, serverBrokers);
            try
            {
                IDuration duration = DurationConnector.ConnectUsingBrokers(clientBrokers);
                IJobDuration job = duration.RegisterClient().CreateJobDuration(1, true);

                // Only the Duration and job proxies are recorded, in creation order. The session's
                // proxy is made by no overridden method.
                Assert.Equal(new object[] { duration, job }, clientBrokers.Made);
                // The server broker made the Duration's stub at registration and the job's stub
                // later, and each stub's Key is the server object it wraps.
                Assert.Equal(new object[] { server, server.Session.Jobs[0] }, serverBrokers.Made.ConvertAll(stub => ((IStub)stub).Key));
                DurationConnector.Disconnect(duration);
            }
            finally
            {
                // The finally block unregisters even when an assertion fails, so the next test can
                // register its own server.
                DurationConnector.UnregisterServer();
            }
        }

        [Fact]
        public void DisconnectAndUnregisterServerEndTheCalls()
        {
            using var loopback = new Loopback();
            // This is a second client that reaches the same server by host name.
            IDuration byName = DurationConnector.Connect("localhost");
            IJobDuration jobByName = byName.RegisterClient().CreateJobDuration(1, true);
            IJobDuration job = loopback.Client.RegisterClient().CreateJobDuration(2, true);

            DurationConnector.Disconnect(byName);
            // Only the disconnected client loses its connection.
            AssertConnectionLost(() => jobByName.CalculateDuration());
            // A call without a result on a lost connection returns without throwing, unlike
            // CalculateDuration above.
            jobByName.UpdateCopies(3, true);
            // The other client still works: 1000 plus its CreateJobDuration record gives 1001.
            Assert.Equal(1001, job.CalculateDuration());

            DurationConnector.UnregisterServer();
            AssertConnectionLost(() => job.CalculateDuration());
            job.UpdateCopies(3, true);
        }

        static void AssertConnectionLost(Action call)
        {
            var e = Assert.Throws<InvalidOperationException>(call);
            Assert.StartsWith("The connection was lost unexpectedly", e.Message);
        }
    }
}
