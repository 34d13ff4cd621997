// Stand-in for the ABP package Volo.Abp.Data, which is not served here: the module that registers IDataFilter.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Data;

public class AbpDataModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IDataFilter, DataFilter>();
    }
}
