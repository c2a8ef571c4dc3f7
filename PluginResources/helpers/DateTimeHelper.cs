/*
 * Converts between Unix time in milliseconds and local DateTime values, returning null instead of
 * throwing when a conversion fails.
 */
using System;

namespace PluginResources.helpers
{
    public class DateTimeHelper
    {
        public static DateTime? GetDateTimeFromEpoch(long epochTime)
        {
            try
            {
                // Out-of-range input, such as long.MaxValue, throws here and so yields null.
                var dateTime = DateTimeOffset.FromUnixTimeMilliseconds(epochTime);
                dateTime = dateTime.ToLocalTime();
                return dateTime.DateTime;
            }
            catch
            {
                return null;
            }
        }

        public static long? GetEpochFromDateTime(DateTime dateTime)
        {
            try
            {
                // A Utc-kind value keeps its instant, while Local and Unspecified kinds are read
                // as local time.
                DateTimeOffset dateTimeOffset = new DateTimeOffset(dateTime).LocalDateTime;
                return dateTimeOffset.ToUnixTimeMilliseconds();
            }
            catch
            {
                return null;
            }
        }
    }
}
