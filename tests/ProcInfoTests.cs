/*
 * Checks the plug-in as a host would use it: each test registers it on a fresh service collection,
 * resolves the channel, makes a tag from a kind and a path, and reads sample /proc text from a
 * temporary file. Where only parsing rules are tested, the parsers are called directly. Expected
 * values are records, so Assert.Equal compares them field by field.
 */
using System.IO;
using System.Threading.Tasks;

using Brabevik.Tags.SimpleFiles;

using Microsoft.Extensions.DependencyInjection;

using Xunit;

namespace Brabevik.Tags.LinuxFs.ProcInfo.Tests;

public sealed class ProcInfoTests
{
    /// <summary>
    /// A distinct type lets the last test tell which schema registration resolved.
    /// </summary>
    private sealed class OtherSchemaProvider : ITagsProjectSchemaProvider;

    /// <summary>Makes a tag the way a host does: the plug-in's one call, then the channel.</summary>
    private static ITag? CreateTag(string kind, string path)
    {
        var services = new ServiceCollection();
        new TagsProjectServiceBuilder(services).AddLinuxProcInfoSupport();
        return services.BuildServiceProvider().GetRequiredService<SimpleFilesTagChannel>()
            .CreateTag(new TagDescriptor { TagKind = kind, Address = path }, new TagContainer());
    }

    private static async Task<object?> ReadAsync(string kind, string text)
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        // The tag is read only once, so a CPU usage tag made here would still hold null.
        var tag = CreateTag(kind, path)!;
        await tag.ReadAsync();
        File.Delete(path);
        return tag.Value;
    }

    [Fact]
    public async Task MemInfo_ReadsTheSevenKeys()
    {
        var text = "MemTotal:  1000 kB\nMemFree: 100 kB\nMemAvailable: 500 kB\nBuffers: 20 kB\n"
                 + "Cached: 300 kB\nShmem: 9 kB\nSwapTotal: 2000 kB\nSwapFree: 1500 kB\n";
        Assert.Equal(new MemInfo { TotalKb = 1000, FreeKb = 100, AvailableKb = 500, BuffersKb = 20, CachedKb = 300,
            SwapTotalKb = 2000, SwapFreeKb = 1500 }, await ReadAsync(LinuxProcNames.MemInfo, text));
    }

    [Fact]
    public async Task CpuInfo_CountsProcessorsAndKeepsTheFirstModelName()
    {
        var text = "processor\t: 0\nmodel name\t: First CPU\n\nprocessor\t: 1\nmodel name\t: Second CPU\n";
        Assert.Equal(new CpuInfo { ProcessorCount = 2, ModelName = "First CPU" }, await ReadAsync(LinuxProcNames.CpuInfo, text));
    }

    [Fact]
    public async Task LoadAvg_ReadsLoadsTasksAndLastPid()
    {
        Assert.Equal(new LoadAvg { Load1 = 0.52, Load5 = 0.58, Load15 = 0.59, RunningTasks = 2, TotalTasks = 467, LastPid = 12345 },
            await ReadAsync(LinuxProcNames.LoadAvg, "0.52 0.58 0.59 2/467 12345\n"));
    }

    [Fact]
    public async Task NetDev_ReadsEachInterfaceAfterTheHeaders()
    {
        var text = "Inter-|   Receive   |  Transmit\n face |bytes packets|bytes packets\n"
                 + "    lo: 1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 16\n"
                 + "  eth0:100 200 0 0 0 0 0 0 300 400 0 0 0 0 0 0\n";
        // NetDev's Interfaces is a list, which record equality compares by reference, so the test
        // compares the list's elements instead.
        var value = (NetDev)(await ReadAsync(LinuxProcNames.NetDev, text))!;
        Assert.Equal(
            [
                new NetDevInterface { Name = "lo", RxBytes = 1, RxPackets = 2, TxBytes = 9, TxPackets = 10 },
                new NetDevInterface { Name = "eth0", RxBytes = 100, RxPackets = 200, TxBytes = 300, TxPackets = 400 },
            ], value.Interfaces);
    }

    [Fact]
    public async Task Uptime_ReadsBothSeconds()
    {
        Assert.Equal(new Uptime { UptimeSeconds = 90061.5, IdleSeconds = 1000.25 },
            await ReadAsync(LinuxProcNames.Uptime, "90061.50 1000.25\n"));
    }

    [Fact]
    public async Task CpuUsage_IsEmptyAfterTheFirstReadThenComputedFromTwoSnapshots()
    {
        var path = Path.GetTempFileName();
        var tag = CreateTag(LinuxProcNames.CpuUsage, path)!;
        File.WriteAllText(path, "cpu  100 0 100 800 0 0 0 0 0 0\ncpu0 50 0 50 400 0 0 0 0 0 0\ncpu1 50 0 50 400 0 0 0 0 0 0\n");
        await tag.ReadAsync();
        Assert.Null(tag.Value);

        // Guest time (100) is already inside user time, and IoWait counts as idle.
        File.WriteAllText(path, "cpu  200 0 100 900 0 0 0 0 100 0\ncpu0 150 0 50 400 0 0 0 0 0 0\ncpu1 50 0 50 400 100 0 0 0 0 0\n");
        await tag.ReadAsync();
        File.Delete(path);
        var usage = Assert.IsType<CpuUsage>(tag.Value);
        // From Total and IdleTotal, the aggregate goes from 1000 to 1200 ticks (guest left out)
        // and idle from 800 to 900, so 100 busy of 200 gives 50. Core 0 adds 100 ticks with no
        // idle, giving 100. Core 1 adds 100 of IoWait, all idle, giving 0.
        Assert.Equal(50, usage.UsagePercent);
        Assert.Equal([new CpuCoreUsage { CoreIndex = 0, UsagePercent = 100 }, new CpuCoreUsage { CoreIndex = 1, UsagePercent = 0 }],
            usage.Cores);
    }

    [Fact]
    public void AKindDifferingOnlyInCaseGetsNoTag()
    {
        // The test expects no registration to accept this kind, so CreateTag returns null instead
        // of throwing.
        Assert.Null(CreateTag("meminfo", "/proc/meminfo"));
    }

    [Fact]
    public async Task JunkOrMissingFieldsReadZero()
    {
        // MemTotal "abc" and the empty Cached read 0, and the colon-less line is skipped.
        Assert.Equal(new MemInfo { FreeKb = 7 }, await ReadAsync(LinuxProcNames.MemInfo, "MemTotal: abc kB\nMemFree: 7 kB\nno colon here\nCached:\n"));
        // Field 0 "x" reads 0 and field 1 "1.5\n" reads 1.5. With fields 2 to 4 absent, the task
        // split is empty, so the rest read 0.
        Assert.Equal(new LoadAvg { Load5 = 1.5 }, await ReadAsync(LinuxProcNames.LoadAvg, "x 1.5\n"));
    }

    [Fact]
    public void CpuStatParse_SkipsBadRows_KeepsTheLastAggregate_ReadsMissingColumnsAsZero()
    {
        // The test expects several rows to be dropped: the intr row, cpu0 with only three values,
        // and the unnumbered cpux row. It also expects cpu1's missing columns to read 0 and the
        // later cpu row to replace the earlier aggregate.
        var stat = CpuStat.Parse("cpu  1 2 3 4 5 6 7 8 9 10\nintr 1 2 3 4 5\ncpu0 1 2 3\ncpux 1 2 3 4\n"
                               + "cpu1 10 20 30 40\ncpu 7 7 7 7\n");
        Assert.Equal(new CpuCoreTicks { CoreIndex = -1, User = 7, Nice = 7, System = 7, Idle = 7 }, stat.Total);
        Assert.Equal([new CpuCoreTicks { CoreIndex = 1, User = 10, Nice = 20, System = 30, Idle = 40 }], stat.Cores);
    }

    [Fact]
    public void CpuUsageCompute_MatchesCoresByIndex_AndGivesZeroForNoPositiveDelta()
    {
        var prev = CpuStat.Parse("cpu  500 0 0 500\ncpu0 10 0 0 10\ncpu1 10 0 0 10\n");
        // The aggregate went back (a counter reset), core 0 did not move, core 2 is new.
        var curr = CpuStat.Parse("cpu  100 0 0 100\ncpu2 90 0 0 10\ncpu0 10 0 0 10\n");
        // The aggregate Total falls from 1000 to 200, a negative delta that gives 0. Core 0 has a
        // zero delta, so it also gives 0. Core 1 is gone and core 2 is new, so neither has a pair
        // and only core 0 is listed.
        var usage = CpuUsage.Compute(prev, curr);
        Assert.Equal(0, usage.UsagePercent);
        Assert.Equal([new CpuCoreUsage { CoreIndex = 0, UsagePercent = 0 }], usage.Cores);
    }

    [Fact]
    public void AddLinuxProcInfoSupport_KeepsASchemaProviderRegisteredBeforeIt()
    {
        var services = new ServiceCollection();
        services.AddSingleton<ITagsProjectSchemaProvider, OtherSchemaProvider>();
        new TagsProjectServiceBuilder(services).AddLinuxProcInfoSupport();
        // GetRequiredService returns the last registration of a type, so this passes only if
        // AddLinuxProcInfoSupport adds no schema provider when one is already registered.
        Assert.IsType<OtherSchemaProvider>(services.BuildServiceProvider().GetRequiredService<ITagsProjectSchemaProvider>());
    }
}
