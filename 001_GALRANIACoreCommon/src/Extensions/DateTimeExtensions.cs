using System;

namespace GALRANIA.Core.Common.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Returns MinValue for any date at or before the minimum; otherwise it uses a zero offset,
        /// which throws for a Local-kind DateTime.
        /// </summary>
        public static DateTimeOffset ToDateTimeOffset(this DateTime dateTime)
        {
            return dateTime.ToUniversalTime() <= DateTimeOffset.MinValue.UtcDateTime ? DateTimeOffset.MinValue : new DateTimeOffset(dateTime, new TimeSpan());
        }
    }
}
