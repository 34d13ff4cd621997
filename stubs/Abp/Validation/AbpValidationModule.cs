// Stand-in for the ABP package Volo.Abp.Validation, which is not served here: the module that registers IObjectValidator.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.Validation.Localization;

namespace Volo.Abp.Validation;

public class AbpValidationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddTransient<IObjectValidator, ObjectValidator>();

        // Registered without texts, so a depending module can make it the default resource.
        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources.Add<AbpValidationResource>("en");
        });
    }
}
