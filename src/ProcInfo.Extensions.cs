/*
 * Registers support for Linux /proc tags on a TagsProjectServiceBuilder. AddLinuxProcInfoSupport
 * adds a fallback schema provider and the simple-files channel, then the direct tags.
 * AddLinuxProcInfoDirectTags can also be called on its own to register only the tag factories.
 * Each factory is paired with a condition on the descriptor's TagKind, tying one LinuxProcNames
 * kind to one tag class. Both methods return the same builder so calls can be chained.
 */
using Brabevik.Tags.SimpleFiles;

using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Brabevik.Tags.LinuxFs.ProcInfo;

/// <summary>
///  Supports `/proc/*`
/// </summary>
public static class LinuxProcInfo_Extensions
{
    /// <summary>
    /// Full setup: schema provider, channel, then tag builders, in that order, on the builder
    /// passed in.
    /// </summary>
    public static TagsProjectServiceBuilder AddLinuxProcInfoSupport(this TagsProjectServiceBuilder builder)
    {
        // TryAddSingleton keeps any ITagsProjectSchemaProvider registered earlier, so a caller's
        // own provider wins and SimpleFilesSchemaProvider is only a fallback.
        builder.Services.TryAddSingleton<ITagsProjectSchemaProvider, SimpleFilesSchemaProvider>();
        builder.AddSimpleFilesChannel();
        // Called as a plain static method; it behaves the same as the extension form and registers
        // the six direct tag builders below.
        AddLinuxProcInfoDirectTags(builder);
        return builder;
    }

    /// <summary>
    /// Each call passes two static lambdas: a configuration that sets the factory for one value
    /// type, and a condition comparing the descriptor's TagKind with a LinuxProcNames constant.
    /// Being static, neither lambda can capture state from this method.
    /// </summary>
    public static TagsProjectServiceBuilder AddLinuxProcInfoDirectTags(this TagsProjectServiceBuilder builder)
    {
        builder.AddSimpleFilesDirectTagBuilder(static b =>
        {
#pragma warning disable S3353 // Unchanged local variables should be "const"
#pragma warning disable S2479 // Whitespace and control characters in literals should be explicit
#pragma warning disable S3732 // Method reference should be used instead of a lambda, but it will not work as an argument cast is needed.
            // The null-forgiving descriptor! only silences the compiler's nullable warning; there
            // is no runtime check, so a null descriptor reaches the MemInfoTag constructor as is.
            // The channel and container are forwarded unchanged.
            b.WithFactory<MemInfo>(static (
                    descriptor,
                    thisChannel,
                    container
                ) => new MemInfoTag(descriptor!, thisChannel, container));
#pragma warning restore S2479 // Whitespace and control characters in literals should be explicit
        }, static b => b.TagDescriptor.TagKind == LinuxProcNames.MemInfo);

#pragma warning disable S2479 // Whitespace and control characters in literals should be explicit
        // For example, a descriptor whose TagKind equals LinuxProcNames.CpuInfo meets this
        // condition and is built into a CpuInfoTag of value type CpuInfo.
        builder.AddSimpleFilesDirectTagBuilder(static b =>
        {
#pragma warning disable S3353 // Unchanged local variables should be "const"
#pragma warning disable S3732 // Method reference should be used instead of a lambda, but it will not work as an argument cast is needed.
            b.WithFactory<CpuInfo>(static (
                    descriptor,
                    thisChannel,
                    container
                ) => new CpuInfoTag(descriptor!, thisChannel, container));
#pragma warning restore S2479 // Whitespace and control characters in literals should be explicit
        }, static b => b.TagDescriptor.TagKind == LinuxProcNames.CpuInfo);

#pragma warning disable S2479 // Whitespace and control characters in literals should be explicit
        // Same pattern for LoadAvg descriptors, built into LoadAvgTag.
        builder.AddSimpleFilesDirectTagBuilder(static b =>
        {
#pragma warning disable S3353 // Unchanged local variables should be "const"
#pragma warning disable S3732 // Method reference should be used instead of a lambda, but it will not work as an argument cast is needed.
            b.WithFactory<LoadAvg>(static (
                    descriptor,
                    thisChannel,
                    container
                ) => new LoadAvgTag(descriptor!, thisChannel, container));
#pragma warning restore S2479 // Whitespace and control characters in literals should be explicit
        }, static b => b.TagDescriptor.TagKind == LinuxProcNames.LoadAvg);

#pragma warning disable S2479 // Whitespace and control characters in literals should be explicit
        // Same pattern for CpuUsage descriptors, built into CpuUsageTag.
        builder.AddSimpleFilesDirectTagBuilder(static b =>
        {
#pragma warning disable S3353 // Unchanged local variables should be "const"
#pragma warning disable S3732 // Method reference should be used instead of a lambda, but it will not work as an argument cast is needed.
            b.WithFactory<CpuUsage>(static (
                    descriptor,
                    thisChannel,
                    container
                ) => new CpuUsageTag(descriptor!, thisChannel, container));
#pragma warning restore S2479 // Whitespace and control characters in literals should be explicit
        }, static b => b.TagDescriptor.TagKind == LinuxProcNames.CpuUsage);

#pragma warning disable S2479 // Whitespace and control characters in literals should be explicit
        builder.AddSimpleFilesDirectTagBuilder(static b =>
        {
#pragma warning disable S3353 // Unchanged local variables should be "const"
#pragma warning disable S3732 // Method reference should be used instead of a lambda, but it will not work as an argument cast is needed.
            // Same pattern for NetDev descriptors, built into NetDevTag.
            b.WithFactory<NetDev>(static (
                    descriptor,
                    thisChannel,
                    container
                ) => new NetDevTag(descriptor!, thisChannel, container));
#pragma warning restore S2479 // Whitespace and control characters in literals should be explicit
        }, static b => b.TagDescriptor.TagKind == LinuxProcNames.NetDev);


        builder.AddSimpleFilesDirectTagBuilder(static b =>
        {
#pragma warning disable S3353 // Unchanged local variables should be "const"
#pragma warning disable S3732 // Method reference should be used instead of a lambda, but it will not work as an argument cast is needed.
            // Same pattern for Uptime descriptors, built into UptimeTag.
            b.WithFactory<Uptime>(static (
                    descriptor,
                    thisChannel,
                    container
                ) => new UptimeTag(descriptor!, thisChannel, container));
        }, static b => b.TagDescriptor.TagKind == LinuxProcNames.Uptime);

        // Returning the same builder lets further registrations be chained after this call.
        return builder;
    }
}
