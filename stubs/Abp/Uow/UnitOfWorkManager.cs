// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: starts plain units of work.
namespace Volo.Abp.Uow;

/// <summary>
/// Starts a new plain unit of work on every Begin, whatever requiresNew says.
/// </summary>
public class UnitOfWorkManager : IUnitOfWorkManager
{
    public IUnitOfWork Begin(AbpUnitOfWorkOptions options, bool requiresNew = false)
    {
        return new UnitOfWork(options);
    }
}
