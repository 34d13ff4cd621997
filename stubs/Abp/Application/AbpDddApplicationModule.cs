// Stand-in for the ABP package Volo.Abp.Ddd.Application, which is not served here: the module of application services and their CRUD bases.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Services;
using Volo.Abp.Data;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Uow;

namespace Volo.Abp.Application;

/// <summary>
/// Brings in what the CRUD bases use, and registers the application services of every module
/// so that their LazyServiceProvider is set.
/// </summary>
[DependsOn(
    typeof(AbpDataModule),
    typeof(AbpMultiTenancyModule),
    typeof(AbpUnitOfWorkModule),
    typeof(AbpLinqModule),
    typeof(AbpObjectMappingModule)
)]
public class AbpDddApplicationModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        // Added before any module's assembly is scanned, so it sees the services of all modules.
        context.Services.AddConventionalRegistrar(new ApplicationServiceConventionalRegistrar());
    }
}
