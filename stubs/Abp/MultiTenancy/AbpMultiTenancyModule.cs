// Stand-in for the ABP package Volo.Abp.MultiTenancy, which is not served here: the module that registers ICurrentTenant.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.Modularity;

namespace Volo.Abp.MultiTenancy;

[DependsOn(typeof(AbpDataModule))]
public class AbpMultiTenancyModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<ICurrentTenant, CurrentTenant>();
    }
}
