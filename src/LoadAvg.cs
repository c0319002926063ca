/*
 * Parses the one line of /proc/loadavg by position. Fields 0 to 2 are the load averages, field 3
 * splits on '/' into running and total tasks, and field 4 is the last PID. Any absent field is
 * passed on as null.
 */
using System;
using System.Globalization;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
/// Parsed <c>/proc/loadavg</c> ("0.52 0.58 0.59 2/467 12345": three load averages,
/// running/total tasks, last PID).
/// </summary>
public sealed record LoadAvg
{
    public double Load1        { get; init; }
    public double Load5        { get; init; }
    public double Load15       { get; init; }
    public long   RunningTasks { get; init; }
    public long   TotalTasks   { get; init; }
    public long   LastPid      { get; init; }

    public static LoadAvg Parse(string text)
    {
        // The trailing newline stays on the last field, as in "12345\n", but ParseLong's
        // NumberStyles.Integer allows trailing white space, so that field still parses.
        var parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string? Field(int idx) => idx < parts.Length ? parts[idx] : null;
        var tasks = Field(3)?.Split('/') ?? [];
        return new LoadAvg
        {
            Load1        = Uptime.ParseDouble(Field(0)),
            Load5        = Uptime.ParseDouble(Field(1)),
            Load15       = Uptime.ParseDouble(Field(2)),
            RunningTasks = ProcText.ParseLong(tasks.Length > 0 ? tasks[0] : null),
            TotalTasks   = ProcText.ParseLong(tasks.Length > 1 ? tasks[1] : null),
            LastPid      = ProcText.ParseLong(Field(4)),
        };
    }

    public override string ToString() => string.Create(CultureInfo.InvariantCulture,
        $"Load={Load1:F2} {Load5:F2} {Load15:F2} Tasks={RunningTasks}/{TotalTasks} LastPid={LastPid}");
}
