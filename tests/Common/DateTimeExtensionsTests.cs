using System;
using GALRANIA.Core.Common.Extensions;
using Xunit;

namespace BraraFen.Tests.Common
{
    public class DateTimeExtensionsTests
    {
        [Fact]
        public void A_date_becomes_an_offset_of_zero_with_the_same_clock_time_and_the_minimum_stays_the_minimum()
        {
            var std = new DateTime(2024, 3, 5, 14, 30, 0, DateTimeKind.Utc);

            var result = std.ToDateTimeOffset();

            Assert.Equal(TimeSpan.Zero, result.Offset);
            Assert.Equal(std, result.UtcDateTime);
            Assert.Equal(DateTimeOffset.MinValue, DateTime.MinValue.ToDateTimeOffset());
        }
    }
}
