/*
 * Checks ToDateTimeOffset on three inputs. A UTC value keeps its clock time at offset zero, and
 * DateTime.MinValue maps to DateTimeOffset.MinValue. A Local value keeps its instant. The second
 * test sets TZ for the whole process and restores it in finally, so it relies on the assembly-wide
 * setting that turns off test parallelization.
 */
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

        [Fact]
        public void A_local_time_outside_utc_keeps_its_instant()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            // On Unix, .NET takes the local zone from TZ, and clearing the cache makes
            // TimeZoneInfo.Local read it again. In early March this zone is one hour ahead of UTC.
            Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var local = new DateTime(2024, 3, 5, 15, 30, 0, DateTimeKind.Local);

                // 15:30 local at UTC+1 must come back as 14:30 UTC.
                Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), local.ToDateTimeOffset().UtcDateTime);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
