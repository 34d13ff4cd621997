// Stand-in for the ABP package Volo.Abp.Localization, which is not served here: the module that replaces the string localizer factory.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Volo.Abp.Data;
using Volo.Abp.DistributedLocking;
using Volo.Abp.EventBus;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Security;
using Volo.Abp.Settings;
using Volo.Abp.Validation;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.Localization;

/// <summary>
/// Serves the JSON resources of <see cref="AbpLocalizationOptions"/> through IStringLocalizerFactory,
/// and brings in the modules whose services a depending module uses at start.
/// </summary>
[DependsOn(
    typeof(AbpVirtualFileSystemModule),
    typeof(AbpSettingsModule),
    typeof(AbpValidationModule),
    typeof(AbpSecurityModule),
    typeof(AbpMultiTenancyModule),
    typeof(AbpDataModule),
    typeof(AbpDistributedLockingAbstractionsModule),
    typeof(AbpEventBusModule)
)]
public class AbpLocalizationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddLocalization();
        context.Services.Replace(ServiceDescriptor.Singleton<IStringLocalizerFactory, AbpStringLocalizerFactory>());
    }
}
