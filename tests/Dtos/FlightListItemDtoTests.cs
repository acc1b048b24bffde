/*
 * Checks two derived display properties of FlightListItemDto: the first list column built from
 * FlightlogId, and the cancel or delay mark. Each test works on its own DataFolder, disposed
 * afterwards.
 */
using System;
using BraraFen.Tests.Common;
using GALRANIA.Core.Dtos;
using Xunit;

namespace BraraFen.Tests.Dtos
{
    public class FlightListItemDtoTests : IDisposable
    {
        private readonly DataFolder _folder = new DataFolder();

        public void Dispose() => _folder.Dispose();

        [Theory]
        [InlineData("ABC1234", "1234")]
        [InlineData("ABC1234-R", "1234")]
        [InlineData("ABC1234(EGLL)-R", "1234\nEGLL")]
        [InlineData("ABC", "ABC")]
        [InlineData("", "")]
        public void The_flight_id_drops_the_company_prefix_and_the_suffix(string flightLogId, string shown)
        {
            // Per the cases, the first three characters and a dash suffix are dropped, and a
            // bracketed part moves to a second line. ABC1234(EGLL)-R gives 1234, a newline, then
            // EGLL. ABC has only three characters and stays whole.
            Assert.Equal(shown, new FlightListItemDto { FlightlogId = flightLogId }.FirstListColumn);
        }

        [Fact]
        public void Cancelled_wins_over_delayed_and_clearing_both_clears_the_mark()
        {
            var item = new FlightListItemDto { IsDelayed = true };
            // The mark is recomputed on every flag change: CNL while cancelled, else DLA while
            // delayed, else empty.
            Assert.Equal("DLA", item.CancelDelayText);

            item.IsCancelled = true;
            Assert.Equal("CNL", item.CancelDelayText);

            item.IsCancelled = false;
            Assert.Equal("DLA", item.CancelDelayText);

            item.IsDelayed = false;
            Assert.Equal(string.Empty, item.CancelDelayText);
        }
    }
}
