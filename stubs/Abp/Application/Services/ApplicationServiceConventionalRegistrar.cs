// Stand-in for the ABP package Volo.Abp.Ddd.Application, which is not served here: registers application services so the container fills their LazyServiceProvider (ABP does this by Autofac property injection).
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Application.Services;

/// <summary>
/// Registers each concrete ApplicationService of a scanned assembly (transient unless it says
/// otherwise) with a factory that creates it and sets its LazyServiceProvider. The exposed
/// services (by default the class and its I{Name} interface) resolve to that registration.
/// </summary>
public class ApplicationServiceConventionalRegistrar : ConventionalRegistrarBase
{
    public override void AddType(IServiceCollection services, Type type)
    {
        if (!typeof(ApplicationService).IsAssignableFrom(type) || IsConventionalRegistrationDisabled(type))
        {
            return;
        }

        var lifetime = GetLifeTimeOrNull(type, GetDependencyAttributeOrNull(type)) ?? ServiceLifetime.Transient;
        var exposedServiceTypes = GetExposedServiceTypes(type);
        TriggerServiceExposing(services, type, exposedServiceTypes);

        services.Add(ServiceDescriptor.Describe(type, provider => Create(provider, type), lifetime));
        foreach (var serviceType in exposedServiceTypes.Where(t => t != type))
        {
            services.Add(ServiceDescriptor.Describe(serviceType, provider => provider.GetRequiredService(type), lifetime));
        }
    }

    private static object Create(IServiceProvider provider, Type type)
    {
        var service = (ApplicationService)ActivatorUtilities.CreateInstance(provider, type);
        service.LazyServiceProvider = provider.GetService<IAbpLazyServiceProvider>() ?? new AbpLazyServiceProvider(provider);
        return service;
    }
}
