// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: the module that registers IUnitOfWorkManager.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Uow;

public class AbpUnitOfWorkModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IUnitOfWorkManager, UnitOfWorkManager>();
    }
}
