// Stand-in for the ABP package Volo.Abp.VirtualFileSystem, which is not served here: the module that registers IVirtualFileProvider.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.VirtualFileSystem;

public class AbpVirtualFileSystemModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IVirtualFileProvider, VirtualFileProvider>();
    }
}
