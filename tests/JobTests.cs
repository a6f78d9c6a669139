using Ixvera.IFace.DurationI;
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

            Assert.Equal(1005, job.CalculateDuration());
            Assert.Equal(new[]
            {
                ("CreateJobDuration", new object[] { 3, true }),
                ("OpenDeliver", new object[] { 1, FaceOrientation.FaceOrientationDown }),
                ("AddSheet", new object[] { media, "duplex", FeedingDirection.ShortEdge, "tray 1", true, false, 4, PunchType.PunchingTwo, FoldType.FoldingZFold, true, false }),
                ("AddSheet", new object[] { media, "simplex", FeedingDirection.LongEdge, "tray 2", false, true, 5, PunchType.PunchingNone, FoldType.FoldingNone, false, true }),
                ("CloseDeliver", new object[] { "stacker", staples, trim }),
            }, loopback.Server.Session.Jobs[0].Calls);
        }
    }
}
