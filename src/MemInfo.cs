/*
 * Folds the "Key: value kB" lines of /proc/meminfo into one record. Each line is split at its
 * colon, the first space-separated word of the value is read as a whole number, and each of the
 * seven known keys replaces its field in a fresh copy made with `with`.
 */
using System;
using System.Globalization;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
/// Parsed <c>/proc/meminfo</c> ("Key:  value kB" lines), in kB.
/// </summary>
public sealed record MemInfo
{
    public long TotalKb     { get; init; }
    public long FreeKb      { get; init; }
    public long AvailableKb { get; init; }
    public long BuffersKb   { get; init; }
    public long CachedKb    { get; init; }
    public long SwapTotalKb { get; init; }
    public long SwapFreeKb  { get; init; }

    /// <summary>
    /// Unknown keys are skipped; missing or non-numeric values become 0.
    /// </summary>
    public static MemInfo Parse(string text)
    {
        var info = new MemInfo();
        foreach (var (key, value) in ProcText.KeyValueLines(text))
        {
            // The value is already trimmed, so "1000 kB" gives "1000". An empty value, as in
            // "Cached:", gives an empty word, which reads as 0.
            var kb = ProcText.ParseLong(value.Split(' ')[0]);
            // A key that appears twice keeps its last value, since each match overwrites the
            // field.
            info = key switch
            {
                "MemTotal"     => info with { TotalKb = kb },
                "MemFree"      => info with { FreeKb = kb },
                "MemAvailable" => info with { AvailableKb = kb },
                "Buffers"      => info with { BuffersKb = kb },
                "Cached"       => info with { CachedKb = kb },
                "SwapTotal"    => info with { SwapTotalKb = kb },
                "SwapFree"     => info with { SwapFreeKb = kb },
                _              => info,
            };
        }
        return info;
    }

    public override string ToString() => string.Create(CultureInfo.InvariantCulture,
        $"Mem Total={TotalKb}kB Free={FreeKb}kB Available={AvailableKb}kB Buffers={BuffersKb}kB Cached={CachedKb}kB Swap={SwapFreeKb}/{SwapTotalKb}kB free");
}
