// Stand-in for the tags host (namespace Brabevik.Tags): only the members that the plug-in, the
// example and the tests call.
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.DependencyInjection;

namespace Brabevik.Tags;

/// <summary>Supplies the project schema; nothing here calls one.</summary>
public interface ITagsProjectSchemaProvider;

/// <summary>Collects a tags project's services.</summary>
public sealed class TagsProjectServiceBuilder(IServiceCollection services)
{
    public IServiceCollection Services { get; } = services;
}

/// <summary>Describes one tag: its kind and the path of the file it reads.</summary>
public sealed record TagDescriptor
{
    public string TagKind { get; init; } = string.Empty;
    public string Address { get; init; } = string.Empty;
}

/// <summary>Holds the tags a channel makes.</summary>
public sealed class TagContainer;

/// <summary>How the host reads any tag.</summary>
public interface ITag
{
    object? Value { get; }

    Task ReadAsync(CancellationToken ct = default);
}
