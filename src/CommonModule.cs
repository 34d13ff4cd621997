/*
 * Registers the module's services, embedded files, localization resources and a named HTTP client
 * with timeout and retry policies while services are configured. Once the application has started,
 * it resolves the string encryption service and wires it into the static encrypt and decrypt
 * delegates on EncryptionConverter.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Oblalix.Web.Foundation.Localization;
using Polly;
using Polly.Extensions.Http;
using Volo.Abp;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.Localization;
using Volo.Abp.Localization.ExceptionHandling;
using Volo.Abp.Modularity;
using Volo.Abp.Security.Encryption;
using Volo.Abp.VirtualFileSystem;

namespace Oblalix.Web.Foundation;

[DependsOn(
    typeof(AbpLocalizationModule)
)]
public class CommonModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<FakeHelper>();
        Configure<AbpVirtualFileSystemOptions>(options =>
        {
            options.FileSets.AddEmbedded<CommonModule>("Oblalix.Web.Foundation");
        });

        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources
                .Add<BaseLocalizationResource>("zh-Hans")
                .AddVirtualJson("/Localization/Base");

            options.DefaultResourceType = typeof(Volo.Abp.Validation.Localization.AbpValidationResource);
        });

        Configure<AbpExceptionLocalizationOptions>(options =>
        {
            options.MapCodeNamespace("Base", typeof(BaseLocalizationResource));
        });

        var timeout = Policy.TimeoutAsync<HttpResponseMessage>(TimeSpan.FromSeconds(60));

        // Retries transient failures (5xx, 408 or HttpRequestException) up to 12 times, waiting 1,
        // 2, … 12 seconds, which adds up to 78 seconds of waits in total.
        var retry  = HttpPolicyExtensions.HandleTransientHttpError()
            .WaitAndRetryAsync(12,
                retryAttempt => TimeSpan.FromSeconds(retryAttempt));

        context.Services.AddHttpClient("yq", c =>
        {
            c.DefaultRequestHeaders.Add("Accept", "application/json");
        })
        .AddPolicyHandler(request => timeout) // 超时
        .AddPolicyHandler(retry) // 重试
        ;
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        var encryptionService = context.ServiceProvider.GetRequiredService<IStringEncryptionService>();

        // Null or empty strings pass through unchanged in both directions and never reach the
        // encryption service.
        EncryptionConverter.EncryptFunc = s => string.IsNullOrEmpty(s) ? s : encryptionService.Encrypt(s);
        EncryptionConverter.DecryptFunc = s => string.IsNullOrEmpty(s) ? s : encryptionService.Decrypt(s);
    }
}
