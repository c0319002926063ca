using System.Globalization;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
/// Parsed <c>/proc/cpuinfo</c> ("key&lt;TAB&gt;: value" lines, a block per processor).
/// </summary>
public sealed record CpuInfo
{
    public int     ProcessorCount { get; init; }
    public string? ModelName      { get; init; }

    /// <summary>
    /// Counts the "processor" lines and keeps the first "model name"; ModelName stays null where
    /// the file has none, as on many Arm machines.
    /// </summary>
    public static CpuInfo Parse(string text)
    {
        var count = 0;
        string? model = null;
        foreach (var (key, value) in ProcText.KeyValueLines(text))
        {
            if (key == "processor") count++;
            else if (key == "model name") model ??= value;
        }
        return new CpuInfo { ProcessorCount = count, ModelName = model };
    }

    /// <summary>
    /// With no model name the Model part is omitted.
    /// </summary>
    public override string ToString() => string.Create(CultureInfo.InvariantCulture,
        $"CPUs={ProcessorCount}{(ModelName is null ? string.Empty : $" Model={ModelName}")}");
}
