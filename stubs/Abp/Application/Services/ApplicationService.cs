// Stand-in for the ABP package Volo.Abp.Ddd.Application, which is not served here: the base of application services.
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Uow;

namespace Volo.Abp.Application.Services;

/// <summary>
/// The base of application services. The container fills LazyServiceProvider when it creates
/// the service (see ApplicationServiceConventionalRegistrar); the other services come from it.
/// </summary>
public abstract class ApplicationService : IApplicationService
{
    public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

    protected IObjectMapper ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper>();

    protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();

    protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();

    protected IDataFilter DataFilter => LazyServiceProvider.LazyGetRequiredService<IDataFilter>();

    protected IUnitOfWorkManager UnitOfWorkManager => LazyServiceProvider.LazyGetRequiredService<IUnitOfWorkManager>();
}
