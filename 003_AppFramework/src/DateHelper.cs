using System;
using System.Globalization;

/// <summary>
/// Dates as stored in the framework's files: round-trip ISO 8601 text.
/// </summary>
internal static class DateHelper
{
    public static DateTime ParseDate(string text, DateTime defaultValue)
    {
        DateTime value;
        if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static string FormatDate(DateTime value)
    {
        return value.ToString("o", CultureInfo.InvariantCulture);
    }
}
