using System;

internal static class UnixTime
{
    /// <summary>
    /// Seconds since 1970-01-01 UTC, as a UTC time.
    /// </summary>
    public static DateTime ToDateTime(long seconds)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
    }
}
