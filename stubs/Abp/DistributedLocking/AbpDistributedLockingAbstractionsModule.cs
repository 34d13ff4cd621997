// Stand-in for the ABP package Volo.Abp.DistributedLocking.Abstractions, which is not served here: the module that registers the local lock.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.DistributedLocking;

public class AbpDistributedLockingAbstractionsModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IAbpDistributedLock, LocalAbpDistributedLock>();
    }
}
