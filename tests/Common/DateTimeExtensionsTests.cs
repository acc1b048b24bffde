using System;
using GALRANIA.Core.Common.Extensions;
using Xunit;

namespace BraraFen.Tests.Common
{
    public class DateTimeExtensionsTests
    {
        [Fact]
        public void A_date_becomes_an_offset_of_zero_with_the_same_clock_time()
        {
            var std = new DateTime(2024, 3, 5, 14, 30, 0, DateTimeKind.Utc);

            var result = std.ToDateTimeOffset();

            Assert.Equal(TimeSpan.Zero, result.Offset);
            Assert.Equal(std, result.UtcDateTime);
        }

        [Fact]
        public void The_minimum_date_gives_the_minimum_offset()
        {
            Assert.Equal(DateTimeOffset.MinValue, DateTime.MinValue.ToDateTimeOffset());
            Assert.Equal(DateTimeOffset.MinValue, DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc).ToDateTimeOffset());
        }
    }
}
