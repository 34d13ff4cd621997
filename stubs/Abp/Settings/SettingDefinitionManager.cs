// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: collects the definitions of every provider.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Volo.Abp.Settings;

/// <summary>
/// Runs each provider of <see cref="AbpSettingOptions.DefinitionProviders"/> once, in order, on first use.
/// </summary>
public class SettingDefinitionManager : ISettingDefinitionManager
{
    private readonly Lazy<Dictionary<string, SettingDefinition>> _definitions;

    public SettingDefinitionManager(IOptions<AbpSettingOptions> options, IServiceProvider serviceProvider)
    {
        _definitions = new Lazy<Dictionary<string, SettingDefinition>>(
            () => CreateDefinitions(options.Value, serviceProvider), true);
    }

    public async Task<SettingDefinition> GetAsync(string name)
    {
        return await GetOrNullAsync(name) ?? throw new AbpException($"Undefined setting: {name}");
    }

    public Task<SettingDefinition> GetOrNullAsync(string name)
    {
        return Task.FromResult(_definitions.Value.GetValueOrDefault(name));
    }

    private static Dictionary<string, SettingDefinition> CreateDefinitions(AbpSettingOptions options,
        IServiceProvider serviceProvider)
    {
        var context = new SettingDefinitionContext();
        using var scope = serviceProvider.CreateScope();
        foreach (var providerType in options.DefinitionProviders)
        {
            var provider = (ISettingDefinitionProvider)ActivatorUtilities.GetServiceOrCreateInstance(
                scope.ServiceProvider, providerType);
            provider.Define(context);
        }

        return context.Settings;
    }
}
