using System;
using System.Globalization;

/// <summary>
/// Times stored in the state database as tick counts.
/// </summary>
public static class DateHelper
{
    public static string DateTimeToTickToString(DateTime value)
    {
        return value.Ticks.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads a tick count (text or integer) as a UTC time; <paramref name="defaultValue"/> when there is none.
    /// </summary>
    public static DateTime StringTicksToDateTime(object value, DateTime defaultValue)
    {
        long ticks;
        if (value is long)
            ticks = (long)value;
        else if (value == null || value is DBNull
            || !long.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
            || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            return defaultValue;
        return new DateTime(ticks, DateTimeKind.Utc);
    }
}
