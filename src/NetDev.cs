using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
/// Counters of one interface in <c>/proc/net/dev</c>.
/// </summary>
public sealed record NetDevInterface
{
    public string Name      { get; init; } = string.Empty;
    public long   RxBytes   { get; init; }
    public long   RxPackets { get; init; }
    public long   TxBytes   { get; init; }
    public long   TxPackets { get; init; }

    public override string ToString() => string.Create(CultureInfo.InvariantCulture,
        $"{Name} Rx={RxBytes}B/{RxPackets}p Tx={TxBytes}B/{TxPackets}p");
}

/// <summary>
/// Parsed <c>/proc/net/dev</c> (two header lines, then "iface: 16 counters").
/// </summary>
public sealed record NetDev
{
    public IReadOnlyList<NetDevInterface> Interfaces { get; init; } = Array.Empty<NetDevInterface>();

    /// <summary>
    /// The header lines, having no colon, are skipped; missing or non-numeric counters become 0.
    /// Counters 1, 2, 9 and 10 after the colon are received bytes and packets, then sent ones.
    /// </summary>
    public static NetDev Parse(string text)
    {
        var interfaces = new List<NetDevInterface>();
        foreach (var (name, counters) in ProcText.KeyValueLines(text))
        {
            var parts = counters.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            long Get(int idx) => ProcText.ParseLong(idx < parts.Length ? parts[idx] : null);
            interfaces.Add(new NetDevInterface
            {
                Name      = name,
                RxBytes   = Get(0),
                RxPackets = Get(1),
                TxBytes   = Get(8),
                TxPackets = Get(9),
            });
        }
        return new NetDev { Interfaces = interfaces };
    }

    public override string ToString() => string.Join(", ", Interfaces);
}
