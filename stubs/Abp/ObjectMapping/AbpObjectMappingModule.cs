// Stand-in for the ABP package Volo.Abp.ObjectMapping, which is not served here: the module of IObjectMapper, whose implementation comes from AbpAutoMapperModule.
using Volo.Abp.Modularity;

namespace Volo.Abp.ObjectMapping;

public class AbpObjectMappingModule : AbpModule
{
}
