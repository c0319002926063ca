// Plays the tags host's part: loads the plug-in, makes a tag of each kind and prints its value.
// Usage: dotnet run --project example [-- ROOT]   (ROOT defaults to /proc)
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Brabevik.Tags;
using Brabevik.Tags.LinuxFs.ProcInfo;
using Brabevik.Tags.SimpleFiles;

using Microsoft.Extensions.DependencyInjection;

var root = args.Length > 0 ? args[0] : "/proc";
var services = new ServiceCollection();
new TagsProjectServiceBuilder(services).AddLinuxProcInfoSupport();
var channel = services.BuildServiceProvider().GetRequiredService<SimpleFilesTagChannel>();

(string Kind, string File)[] kinds =
[
    (LinuxProcNames.MemInfo,  "meminfo"),
    (LinuxProcNames.CpuInfo,  "cpuinfo"),
    (LinuxProcNames.LoadAvg,  "loadavg"),
    (LinuxProcNames.CpuUsage, "stat"),
    (LinuxProcNames.NetDev,   "net/dev"),
    (LinuxProcNames.Uptime,   "uptime"),
];
var container = new TagContainer();
var tags = kinds.Select(k => (k.Kind, Tag: channel.CreateTag(
    new TagDescriptor { TagKind = k.Kind, Address = Path.Combine(root, k.File) }, container)!)).ToArray();

// CpuUsage needs two snapshots, so every tag is read twice, one second apart.
foreach (var (_, tag) in tags) await tag.ReadAsync();
await Task.Delay(TimeSpan.FromSeconds(1));
foreach (var (kind, tag) in tags)
{
    await tag.ReadAsync();
    Console.WriteLine($"{kind}: {tag.Value}");
}
