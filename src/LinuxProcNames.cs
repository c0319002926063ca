/*
 * Names for the /proc tag kinds as string constants, so every caller uses the same spelling for
 * MemInfo, CpuUsage, Uptime and the others.
 */
namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>Well-known <c>/proc</c> tag kind name constants.</summary>
public static class LinuxProcNames
{
    public const string MemInfo  = "MemInfo";
    public const string CpuInfo  = "CpuInfo";
    public const string LoadAvg  = "LoadAvg";
    public const string CpuUsage = "CpuUsage";
    public const string NetDev   = "NetDev";
    public const string Uptime   = "Uptime";
}
