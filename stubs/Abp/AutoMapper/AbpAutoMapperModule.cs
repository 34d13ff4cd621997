// Stand-in for the ABP package Volo.Abp.AutoMapper, which is not served here: the module that makes IObjectMapper map with AutoMapper.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.AutoMapper;

[DependsOn(typeof(AbpObjectMappingModule))]
public class AbpAutoMapperModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IObjectMapper, AutoMapperObjectMapper>();
    }
}
