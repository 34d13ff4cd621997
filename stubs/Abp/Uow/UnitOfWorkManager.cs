// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: starts plain units of work.
namespace Volo.Abp.Uow;

/// <summary>
/// Starts a new plain unit of work on every Begin, whatever requiresNew says, and keeps it as the
/// current one of the async flow until it is disposed.
/// </summary>
public class UnitOfWorkManager : IUnitOfWorkManager
{
    private readonly AsyncLocal<IUnitOfWork> _current = new();

    public IUnitOfWork Current => _current.Value;

    public IUnitOfWork Begin(AbpUnitOfWorkOptions options, bool requiresNew = false)
    {
        var previous = _current.Value;
        var unitOfWork = new UnitOfWork(options, () => _current.Value = previous);
        _current.Value = unitOfWork;
        return unitOfWork;
    }
}
