/*
 * Parses /proc/uptime text into uptime and idle seconds, and works out the boot time from the
 * current clock.
 */
using System;
using System.Globalization;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
/// Parsed <c>/proc/uptime</c> (two space-separated floats: uptime seconds + idle-task seconds).
/// </summary>
public sealed record Uptime
{
    public double UptimeSeconds { get; init; }
    public double IdleSeconds   { get; init; }

    /// <summary>
    /// Worked out again on every read from DateTime.UtcNow, so two reads can differ slightly.
    /// </summary>
    public DateTime BootTimeUtc => DateTime.UtcNow - TimeSpan.FromSeconds(UptimeSeconds);

    public static Uptime Parse(string text)
    {
        // Fields that are missing or won't parse become 0 rather than throwing.
        var parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return new Uptime
        {
            UptimeSeconds = ParseDouble(parts.Length > 0 ? parts[0] : null),
            IdleSeconds   = ParseDouble(parts.Length > 1 ? parts[1] : null),
        };
    }

    internal static double ParseDouble(string? s) => s is null
        || !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? 0 : v;

    public override string ToString()
    {
        var up = TimeSpan.FromSeconds(UptimeSeconds);
        // Days are counted separately because the hh format wraps at 24 hours; 90000 seconds
        // prints as "1d 01:00:00".
        var days = (int)up.TotalDays;
        var clock = up.ToString(@"hh\:mm\:ss");
        return $"Up={days}d {clock} Idle={IdleSeconds.ToString("F0", CultureInfo.InvariantCulture)}s (since {BootTimeUtc:u})";
    }
}
