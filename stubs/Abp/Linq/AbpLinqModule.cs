// Stand-in for the ABP package Volo.Abp.Ddd.Domain (Volo.Abp.Linq), which is not served here: the module that registers IAsyncQueryableExecuter.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Linq;

public class AbpLinqModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IAsyncQueryableExecuter, AsyncQueryableExecuter>();
    }
}
