// Stand-in for the ABP package Volo.Abp.EventBus, which is not served here: the module that registers the distributed event bus.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Modularity;

namespace Volo.Abp.EventBus;

public class AbpEventBusModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IDistributedEventBus, LocalDistributedEventBus>();
    }
}
