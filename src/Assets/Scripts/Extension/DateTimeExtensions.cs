// DateTime helpers: unix time.
using System;

public static class DateTimeExtensions
{
    static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary> seconds since 1970-01-01 UTC (a time of unspecified kind counts as UTC) </summary>
    public static long ToUnixTimeSec(this DateTime dateTime)
    {
        var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
        // Truncates toward zero: 100.9 s after the epoch gives 100, and times before 1970 give
        // negative values.
        return (long)(utc - UnixEpoch).TotalSeconds;
    }
}
