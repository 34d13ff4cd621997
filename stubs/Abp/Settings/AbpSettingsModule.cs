// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: the module that finds the setting definition providers.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Settings;

public class AbpSettingsModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        // Every provider that conventional registration meets, in any module, is kept. (Volo.Abp.Core
        // runs OnExposing actions as it registers a type; OnRegistered ones only run with Autofac.)
        var providers = new List<Type>();
        context.Services.OnExposing(exposing =>
        {
            if (typeof(ISettingDefinitionProvider).IsAssignableFrom(exposing.ImplementationType)
                && !providers.Contains(exposing.ImplementationType))
            {
                providers.Add(exposing.ImplementationType);
            }
        });

        context.Services.Configure<AbpSettingOptions>(options =>
        {
            foreach (var provider in providers.Where(x => !options.DefinitionProviders.Contains(x)))
            {
                options.DefinitionProviders.Add(provider);
            }
        });
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<ISettingDefinitionManager, SettingDefinitionManager>();
    }
}
