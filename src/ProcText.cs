using System.Collections.Generic;
using System.Globalization;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
/// Reading helpers shared by the /proc records.
/// </summary>
internal static class ProcText
{
    /// <summary>
    /// The "key: value" lines of a /proc file, both trimmed; lines without a colon are skipped.
    /// </summary>
    internal static IEnumerable<(string Key, string Value)> KeyValueLines(string text)
    {
        foreach (var line in text.Split('\n'))
        {
            var colon = line.IndexOf(':');
            if (colon >= 0) yield return (line[..colon].Trim(), line[(colon + 1)..].Trim());
        }
    }

    internal static long ParseLong(string? s) => s is null
        || !long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? 0 : v;
}
