/*
 * Checks that Media, StapleSettings and TrimSettings compare by their fields through ==, != and
 * Equals, and that copies give equal hash codes. It also checks that null is handled on either
 * side of these comparisons. It then checks that Media prints 'none' for null strings, and that a
 * Media with null, empty and non-ASCII strings crosses the connection unchanged.
 */
using Ixvera.IFace.DurationI;
using Xunit;

namespace DurationI.Tests
{
    public class ValueTests
    {
        [Fact]
        public void ValuesCompareByTheirFieldsAndNull()
        {
            var media = new Media { Name = "A4", ColorName = null, Width = 210 };
            // The copy constructor followed by one changed field must give an unequal value.
            Media other = new Media(media) { Width = 297 };
            Assert.True(media == new Media(media) && !(media != new Media(media)) && media.Equals(new Media(media)));
            Assert.Equal(media.GetHashCode(), new Media(media).GetHashCode());
            // The casts make (Media)null == null use Media's own operator rather than a reference
            // comparison of two nulls.
            Assert.True(media != other && media != null && null != media && !media.Equals(null) && (Media)null == null);

            var staples = new StapleSettings { NumberOfStaples = 2, StaplePosition = StaplePosition.TopEdge };
            Assert.True(staples == new StapleSettings(staples) && staples.Equals(new StapleSettings(staples)));
            Assert.Equal(staples.GetHashCode(), new StapleSettings(staples).GetHashCode());
            Assert.True(staples != new StapleSettings(staples) { StaplePosition = StaplePosition.Middle } && staples != null && null != staples && !staples.Equals(null) && (StapleSettings)null == null);

            var trim = new TrimSettings { Trimming = Trimming.OneWay, TrimWidth = 3, TrimHeight = 4 };
            Assert.True(trim == new TrimSettings(trim) && trim.Equals(new TrimSettings(trim)));
            Assert.Equal(trim.GetHashCode(), new TrimSettings(trim).GetHashCode());
            Assert.True(trim != new TrimSettings(trim) { TrimHeight = 5 } && trim != null && null != trim && !trim.Equals(null) && (TrimSettings)null == null);
        }

        [Fact]
        public void MediaPrintsNoneForANullString()
        {
            // Null Type and ColorName both print as 'none'. The name is printed without quotes,
            // while type and color_name are quoted.
            Assert.Equal("Media; name=A4; type='none'; is_tab=False; is_insert=True; width=1; length=2; weight=3; color_name='none'; punch_count=4; cycle_length=5",
                new Media { Name = "A4", Type = null, IsInsert = true, Width = 1, Length = 2, Weight = 3, ColorName = null, PunchCount = 4, CycleLength = 5 }.ToString());
        }

        [Fact]
        public void MediaWithNullAndNonAsciiStringsCrossesUnchanged()
        {
            using var loopback = new Loopback();
            // ColorName is empty while Type is null, so the test can tell whether the two kinds of
            // missing text are kept apart.
            var media = new Media { Name = "Bütten ✓ 紙", Type = null, ColorName = "", Weight = 120 };

            loopback.Client.RegisterClient().CreateJobDuration(1, true)
                .AddSheet(media, null, FeedingDirection.OutputDefault, "", false, false, 0, PunchType.PunchingFour, FoldType.FoldingZFoldLargeSheetsOnly, false, false);

            // Calls[1] skips the CreateJobDuration record, and Args[0] is the media as the server
            // received it.
            var received = (Media)loopback.Server.Session.Jobs[0].Calls[1].Args[0];
            Assert.Equal(media, received);
            // Checked on its own as well, so that a null which came back as an empty string would
            // also fail.
            Assert.Null(received.Type);
        }
    }
}
