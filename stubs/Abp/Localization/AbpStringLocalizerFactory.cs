// Stand-in for the ABP package Volo.Abp.Localization, which is not served here: the factory that serves the JSON resources.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.Localization;

/// <summary>
/// Gives a <see cref="JsonStringLocalizer"/> for a resource of <see cref="AbpLocalizationOptions"/>,
/// and the framework's resource-manager localizer for any other type.
/// </summary>
public class AbpStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly AbpLocalizationOptions _options;
    private readonly IVirtualFileProvider _virtualFileProvider;
    private readonly ResourceManagerStringLocalizerFactory _innerFactory;
    private readonly ConcurrentDictionary<Type, Lazy<JsonStringLocalizer>> _localizers = new();

    public AbpStringLocalizerFactory(
        IOptions<AbpLocalizationOptions> options,
        IVirtualFileProvider virtualFileProvider,
        IOptions<LocalizationOptions> localizationOptions,
        ILoggerFactory loggerFactory)
    {
        _options = options.Value;
        _virtualFileProvider = virtualFileProvider;
        _innerFactory = new ResourceManagerStringLocalizerFactory(localizationOptions, loggerFactory);
    }

    public IStringLocalizer Create(Type resourceSource)
    {
        if (!_options.Resources.TryGetValue(resourceSource, out var resource))
        {
            return _innerFactory.Create(resourceSource);
        }

        // The files are read once per resource, on first use.
        return _localizers.GetOrAdd(resourceSource,
            _ => new Lazy<JsonStringLocalizer>(() => new JsonStringLocalizer(resource, ReadTexts(resource)))).Value;
    }

    public IStringLocalizer Create(string baseName, string location)
    {
        var resource = _options.Resources.Values.FirstOrDefault(x => x.ResourceName == baseName);
        return resource == null ? _innerFactory.Create(baseName, location) : Create(resource.ResourceType);
    }

    /// <summary>
    /// Reads every "*.json" file in the resource's virtual folders into culture → key → text;
    /// a later file adds to and overrides the texts of an earlier one of the same culture.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> ReadTexts(LocalizationResource resource)
    {
        var cultures = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        foreach (var path in resource.VirtualJsonPaths)
        {
            foreach (var file in _virtualFileProvider.GetDirectoryContents(path))
            {
                if (file.IsDirectory || !file.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                using var stream = file.CreateReadStream();
                using var document = JsonDocument.Parse(stream, new JsonDocumentOptions
                {
                    CommentHandling = JsonCommentHandling.Skip,
                    AllowTrailingCommas = true
                });

                var root = document.RootElement;
                if (!root.TryGetProperty("culture", out var culture) || string.IsNullOrWhiteSpace(culture.GetString()))
                {
                    throw new AbpException($"The localization file {path}/{file.Name} has no \"culture\".");
                }

                if (!cultures.TryGetValue(culture.GetString(), out var texts))
                {
                    texts = new Dictionary<string, string>();
                    cultures[culture.GetString()] = texts;
                }

                if (root.TryGetProperty("texts", out var textsElement))
                {
                    foreach (var text in textsElement.EnumerateObject())
                    {
                        texts[text.Name] = text.Value.GetString();
                    }
                }
            }
        }

        return cultures;
    }
}
