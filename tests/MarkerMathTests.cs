/*
 * Checks the helpers behind the overlay: matching names against a comma-separated filter,
 * stripping clone suffixes, capping the marker count, and projecting points to GUI coordinates
 * with off-screen points pinned inside a margin.
 */
using Xunit;

namespace RenteVik.AllObjectMarkers.Tests
{
    public sealed class MarkerMathTests
    {
        [Fact]
        public void Matches_BlankFilterMatchesAllCommasOnlyMatchNothingAndAnyEntryMatches()
        {
            Assert.True(MarkerMath.Matches("Rock", "  "));
            // A filter of only commas and spaces has no entries to match, unlike a blank filter,
            // which matches everything.
            Assert.False(MarkerMath.Matches("Rock", " , ,"));
            // Matching ignores case and finds an entry anywhere in the name, so door is found
            // inside WoodenDoor.
            Assert.True(MarkerMath.Matches("WoodenDoor", "chest, DOOR"));
            Assert.False(MarkerMath.Matches("Barrel", "chest, door"));
        }

        [Fact]
        public void CleanName_StripsEveryCloneAndNamesAnEmptyResultObject()
        {
            Assert.Equal("Crate", MarkerMath.CleanName("Crate(Clone)(Clone) "));
            Assert.Equal("Object", MarkerMath.CleanName("(Clone)"));
            Assert.Equal("Object", MarkerMath.CleanName(null));
        }

        [Fact]
        public void VisibleCount_CapsAtAPositiveMaximumOnly()
        {
            Assert.Equal(3, MarkerMath.VisibleCount(10, 3));
            // A maximum of zero means no cap.
            Assert.Equal(10, MarkerMath.VisibleCount(10, 0));
        }

        [Fact]
        public void Project_FlipsOnScreenPointsAndPinsOthersInsideTheMargin()
        {
            // Screen y runs up and GUI y runs down, so 100 becomes 1080 - 100 = 980; a pinned
            // point sits 38 in from the edge, at 1920 - 38 = 1882.
            Assert.Equal((100f, 980f, false), MarkerMath.Project(100, 100, 5, 1920, 1080, 38));
            AssertPinned(1882, 540, MarkerMath.Project(3000, 540, 5, 1920, 1080, 38));
            // Behind the camera the projection is mirrored, so a point right of centre is on the left.
            AssertPinned(38, 540, MarkerMath.Project(1200, 540, -5, 1920, 1080, 38));
            // A point behind the camera at the centre lands on the bottom edge, at 1080 - 38 =
            // 1042.
            AssertPinned(960, 1042, MarkerMath.Project(960, 540, -5, 1920, 1080, 38));
        }

        private static void AssertPinned(float x, float y, (float X, float Y, bool OffScreen) actual)
        {
            Assert.Equal(x, actual.X, 2);
            Assert.Equal(y, actual.Y, 2);
            Assert.True(actual.OffScreen);
        }
    }
}
