// Stand-in for the tags host's simple-files channel (namespace Brabevik.Tags.SimpleFiles): only
// the members that the plug-in, the example and the tests call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Brabevik.Tags.SimpleFiles;

/// <summary>Schema provider of the simple-files channel.</summary>
public sealed class SimpleFilesSchemaProvider : ITagsProjectSchemaProvider;

/// <summary>A tag whose value is parsed from the text of the file at its descriptor's Address.</summary>
public abstract class SimpleFilesDirectTagBase<T> : ITag
{
    private readonly TagDescriptor _descriptor;

    protected SimpleFilesDirectTagBase(TagDescriptor descriptor, SimpleFilesTagChannel? channel, TagContainer container)
        => _descriptor = descriptor;

    public object? Value { get; private set; }

    /// <summary>Reads the file and sets Value from it; a missing file leaves Value as it was.</summary>
    public async Task ReadAsync(CancellationToken ct = default)
    {
        if (!File.Exists(_descriptor.Address)) return;
        Value = ParseValue(await File.ReadAllTextAsync(_descriptor.Address, ct));
    }

    protected abstract T? ParseValue(string text);
}

/// <summary>Made for one descriptor; a registration's configure callback sets its factory.</summary>
public sealed class SimpleFilesDirectTagBuilder(TagDescriptor descriptor)
{
    private Func<SimpleFilesTagChannel, TagContainer, ITag>? _factory;

    public TagDescriptor TagDescriptor { get; } = descriptor;

    public void WithFactory<T>(Func<TagDescriptor?, SimpleFilesTagChannel, TagContainer, SimpleFilesDirectTagBase<T>> factory)
        => _factory = (channel, container) => factory(TagDescriptor, channel, container);

    internal ITag? Create(SimpleFilesTagChannel channel, TagContainer container) => _factory?.Invoke(channel, container);
}

internal sealed record SimpleFilesDirectTagRegistration(Action<SimpleFilesDirectTagBuilder> Configure, Func<SimpleFilesDirectTagBuilder, bool> Predicate);

/// <summary>Makes tags from descriptors through the registered direct-tag builders.</summary>
public sealed class SimpleFilesTagChannel
{
    private readonly IEnumerable<SimpleFilesDirectTagRegistration> _registrations;

    internal SimpleFilesTagChannel(IEnumerable<SimpleFilesDirectTagRegistration> registrations) => _registrations = registrations;

    /// <summary>The tag of the first registration, in the order added, that accepts the descriptor; else null.</summary>
    public ITag? CreateTag(TagDescriptor descriptor, TagContainer container)
    {
        foreach (var registration in _registrations)
        {
            var builder = new SimpleFilesDirectTagBuilder(descriptor);
            if (!registration.Predicate(builder)) continue;
            registration.Configure(builder);
            return builder.Create(this, container);
        }
        return null;
    }
}

public static class SimpleFilesServiceBuilderExtensions
{
    public static TagsProjectServiceBuilder AddSimpleFilesChannel(this TagsProjectServiceBuilder builder)
    {
        builder.Services.TryAddSingleton(sp => new SimpleFilesTagChannel(sp.GetServices<SimpleFilesDirectTagRegistration>()));
        return builder;
    }

    public static TagsProjectServiceBuilder AddSimpleFilesDirectTagBuilder(this TagsProjectServiceBuilder builder,
        Action<SimpleFilesDirectTagBuilder> configure, Func<SimpleFilesDirectTagBuilder, bool> predicate)
    {
        builder.Services.AddSingleton(new SimpleFilesDirectTagRegistration(configure, predicate));
        return builder;
    }
}
