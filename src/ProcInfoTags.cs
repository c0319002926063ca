/*
 * Binds each /proc record to a tag. The base class reads the file at the descriptor's Address and
 * hands its text to ParseValue, which each tag here forwards to its record's parser. The CPU usage
 * tag is different: it keeps state between reads, because a usage figure needs two /proc/stat
 * snapshots.
 */
using Brabevik.Tags.SimpleFiles;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>Reads <c>/proc/meminfo</c>.</summary>
public sealed class MemInfoTag(TagDescriptor descriptor, SimpleFilesTagChannel? channel, TagContainer container)
    : SimpleFilesDirectTagBase<MemInfo>(descriptor, channel, container)
{
    protected override MemInfo ParseValue(string text) => MemInfo.Parse(text);
}

/// <summary>Reads <c>/proc/cpuinfo</c>.</summary>
public sealed class CpuInfoTag(TagDescriptor descriptor, SimpleFilesTagChannel? channel, TagContainer container)
    : SimpleFilesDirectTagBase<CpuInfo>(descriptor, channel, container)
{
    protected override CpuInfo ParseValue(string text) => CpuInfo.Parse(text);
}

/// <summary>Reads <c>/proc/loadavg</c>.</summary>
public sealed class LoadAvgTag(TagDescriptor descriptor, SimpleFilesTagChannel? channel, TagContainer container)
    : SimpleFilesDirectTagBase<LoadAvg>(descriptor, channel, container)
{
    protected override LoadAvg ParseValue(string text) => LoadAvg.Parse(text);
}

/// <summary>Reads <c>/proc/net/dev</c>.</summary>
public sealed class NetDevTag(TagDescriptor descriptor, SimpleFilesTagChannel? channel, TagContainer container)
    : SimpleFilesDirectTagBase<NetDev>(descriptor, channel, container)
{
    protected override NetDev ParseValue(string text) => NetDev.Parse(text);
}

/// <summary>Reads <c>/proc/uptime</c>.</summary>
public sealed class UptimeTag(TagDescriptor descriptor, SimpleFilesTagChannel? channel, TagContainer container)
    : SimpleFilesDirectTagBase<Uptime>(descriptor, channel, container)
{
    protected override Uptime ParseValue(string text) => Uptime.Parse(text);
}

/// <summary>
/// Reads <c>/proc/stat</c> and keeps that snapshot: the first read leaves the value empty, each
/// later one gives the usage since the read before it.
/// </summary>
public sealed class CpuUsageTag(TagDescriptor descriptor, SimpleFilesTagChannel? channel, TagContainer container)
    : SimpleFilesDirectTagBase<CpuUsage>(descriptor, channel, container)
{
    /// <summary>
    /// Holds the snapshot from the most recent read that found the file, because the base skips
    /// ParseValue when the file is missing. It stays null until the first such read.
    /// </summary>
    private CpuStat? _previous;

    protected override CpuUsage? ParseValue(string text)
    {
        var current = CpuStat.Parse(text);
        // The new snapshot is stored before the result is computed, so the next read always
        // measures from this one.
        var previous = _previous;
        _previous = current;
        // Returning null on the first read leaves the tag's Value null, which the tests expect.
        return previous is null ? null : CpuUsage.Compute(previous, current);
    }
}
