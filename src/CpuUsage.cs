/*
 * Reads /proc/stat-style text into per-core tick counters, and turns two such snapshots into busy
 * percentages. Parse keeps only rows labelled "cpu" or "cpu" plus a number; the bare "cpu" row
 * becomes Total and the numbered rows become Cores. Compute then pairs each current core with the
 * previous core that has the same index, and takes the non-idle share of the tick growth between
 * the two snapshots. The aggregate row and each core go through the same ComputeOne step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
/// Parsed per-core jiffies snapshot from <c>/proc/stat</c>. First line (CoreIndex = -1) is the aggregate row.
/// </summary>
public sealed record CpuStat
{
    public CpuCoreTicks Total { get; init; } = new() { CoreIndex = -1 };
    public IReadOnlyList<CpuCoreTicks> Cores { get; init; } = Array.Empty<CpuCoreTicks>();

    public static CpuStat Parse(string text)
    {
        CpuCoreTicks? total = null;
        var cores = new List<CpuCoreTicks>();
        foreach (var rawLine in text.Split('\n'))
        {
            var line = rawLine.TrimStart();
            // Rows such as "intr" or "ctxt" don't start with "cpu" and are skipped.
            if (!line.StartsWith("cpu", StringComparison.Ordinal)) continue;
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A row needs a label plus at least four counters; shorter rows are dropped.
            if (parts.Length < 5) continue;
            var label = parts[0];
            int coreIdx;
            // "cpu" maps to the aggregate index -1, "cpu3" maps to 3, and any other suffix such as
            // "cpux" skips the row.
            if (label == "cpu") coreIdx = -1;
            else if (label.Length > 3 && int.TryParse(label.AsSpan(3), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n)) coreIdx = n;
            else continue;

            // A counter column that is missing or won't parse reads as 0, so a row with only the
            // first four counters still yields a record.
            long Get(int idx) => idx >= parts.Length ? 0L : long.TryParse(parts[idx], NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0L;

            var ct = new CpuCoreTicks
            {
                CoreIndex = coreIdx,
                User      = Get(1),
                Nice      = Get(2),
                System    = Get(3),
                Idle      = Get(4),
                IoWait    = Get(5),
                Irq       = Get(6),
                SoftIrq   = Get(7),
                Steal     = Get(8),
                Guest     = Get(9),
                GuestNice = Get(10),
            };

            // If several aggregate rows appear, the last one wins; numbered rows are all kept,
            // duplicates included.
            if (coreIdx < 0) total = ct;
            else cores.Add(ct);
        }

        // Without an aggregate row, Total is an all-default record with index -1.
        return new CpuStat
        {
            Total = total ?? new CpuCoreTicks { CoreIndex = -1 },
            Cores = cores
        };
    }
}

/// <summary>
/// Per-CPU usage percentage between two <see cref="CpuStat"/> snapshots.
/// </summary>
public sealed record CpuCoreUsage
{
    public int    CoreIndex    { get; init; }
    public double UsagePercent { get; init; }

    /// <summary>
    /// Renders like "CPU#2 25.0%", using invariant culture so the decimal point never becomes a
    /// comma.
    /// </summary>
    public override string ToString() => $"CPU#{CoreIndex} {UsagePercent.ToString("F1", CultureInfo.InvariantCulture)}%";
}

/// <summary>
/// Aggregate CPU usage between two <see cref="CpuStat"/> snapshots; carries per-core breakdown.
/// </summary>
public sealed record CpuUsage
{
    public double UsagePercent { get; init; }
    public IReadOnlyList<CpuCoreUsage> Cores { get; init; } = Array.Empty<CpuCoreUsage>();

    public static CpuUsage Compute(CpuStat prev, CpuStat curr)
    {
        var total = ComputeOne(prev.Total, curr.Total);
        var perCore = new List<CpuCoreUsage>(curr.Cores.Count);
        foreach (var c in curr.Cores)
        {
            // Cores are paired by index, not by position; a core missing from the previous
            // snapshot gets no entry.
            var p = prev.Cores.FirstOrDefault(c0 => c0.CoreIndex == c.CoreIndex);
            if (p is null) continue;
            perCore.Add(ComputeOne(p, c));
        }

        return new CpuUsage
        {
            UsagePercent = total.UsagePercent,
            Cores = perCore
        };
    }

    private static CpuCoreUsage ComputeOne(CpuCoreTicks prev, CpuCoreTicks curr)
    {
        var dt   = curr.Total - prev.Total;
        var didle = curr.IdleTotal - prev.IdleTotal;
        // For example, dt=200 and didle=150 give (200-150)*100/200 = 25%. The clamp keeps the
        // result between 0 and 100 if counters move inconsistently, and a non-positive dt gives 0
        // rather than a division.
        var usage = dt > 0 ? Math.Clamp((dt - didle) * 100.0 / dt, 0, 100) : 0;
        return new CpuCoreUsage { CoreIndex = curr.CoreIndex, UsagePercent = usage };
    }

    public override string ToString()
    {
        // The busiest core is reported as Top; with no cores the Top suffix is omitted.
        var top = Cores.OrderByDescending(c => c.UsagePercent).FirstOrDefault();
        var topInfo = top is null ? string.Empty : $" Top={top.UsagePercent.ToString("F1", CultureInfo.InvariantCulture)}%";
        return $"CPU Usage={UsagePercent.ToString("F1", CultureInfo.InvariantCulture)}% (Cores={Cores.Count}){topInfo}";
    }
}
