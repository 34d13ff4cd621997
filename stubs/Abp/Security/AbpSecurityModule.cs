// Stand-in for the ABP package Volo.Abp.Security, which is not served here: the module that registers encryption, the principal and the current user.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Security.Claims;
using Volo.Abp.Security.Encryption;
using Volo.Abp.Users;

namespace Volo.Abp.Security;

public class AbpSecurityModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IStringEncryptionService, StringEncryptionService>();
        context.Services.AddSingleton<ICurrentPrincipalAccessor, CurrentPrincipalAccessor>();
        context.Services.AddTransient<ICurrentUser, CurrentUser>();
    }
}
