using System;
using System.Threading.Tasks;
using BraraFen.Tests.Common;
using GALRANIA.Core.Dtos;
using Xamarin.Essentials;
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
            Assert.Equal(shown, new FlightListItemDto { FlightlogId = flightLogId }.FirstListColumn);
        }

        [Fact]
        public async Task The_full_icao_setting_keeps_the_company_prefix()
        {
            await SecureStorage.SetAsync("IsIcaoFullName", "True");

            Assert.Equal("ABC1234\nEGLL", FlightListItemDto.GetFlightIdToShow("ABC1234(EGLL)-2"));
        }

        [Fact]
        public void Only_a_flight_log_id_ending_in_R_is_recalculated()
        {
            Assert.True(new FlightListItemDto { FlightlogId = "ABC1234-R" }.IsRecalculated);
            Assert.False(new FlightListItemDto { FlightlogId = "ABC-R1234" }.IsRecalculated);
            Assert.False(new FlightListItemDto().IsRecalculated);
        }

        [Fact]
        public void Cancelled_wins_over_delayed_and_clearing_both_clears_the_mark()
        {
            var item = new FlightListItemDto { IsDelayed = true };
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
