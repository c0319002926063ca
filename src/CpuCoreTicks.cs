namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
/// One <c>cpu</c> row of <c>/proc/stat</c> in jiffies; CoreIndex is -1 for the aggregate row.
/// </summary>
public sealed record CpuCoreTicks
{
    public int  CoreIndex { get; init; }
    public long User      { get; init; }
    public long Nice      { get; init; }
    public long System    { get; init; }
    public long Idle      { get; init; }
    public long IoWait    { get; init; }
    public long Irq       { get; init; }
    public long SoftIrq   { get; init; }
    public long Steal     { get; init; }
    public long Guest     { get; init; }
    public long GuestNice { get; init; }

    /// <summary>
    /// Guest and GuestNice are left out: the kernel already counts them inside User and Nice.
    /// </summary>
    public long Total => User + Nice + System + Idle + IoWait + Irq + SoftIrq + Steal;

    public long IdleTotal => Idle + IoWait;
}
