using System;

namespace GALRANIA.Core.Common.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Returns MinValue for any date at or before the minimum; otherwise it uses a zero offset,
        /// a Local-kind DateTime being converted to UTC first.
        /// </summary>
        public static DateTimeOffset ToDateTimeOffset(this DateTime dateTime)
        {
            return dateTime.ToUniversalTime() <= DateTimeOffset.MinValue.UtcDateTime ? DateTimeOffset.MinValue : new DateTimeOffset(dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime, new TimeSpan());
        }
    }
}
