// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: a plain unit of work that undoes its recorded writes on rollback.
namespace Volo.Abp.Uow;

/// <summary>
/// Keeps the undo actions of the writes made while it is current; there is no database transaction behind it.
/// </summary>
public class UnitOfWork : IUnitOfWork
{
    private readonly List<Action> _undoActions = new();
    private readonly Action _onDisposed;

    public AbpUnitOfWorkOptions Options { get; }

    public UnitOfWork(AbpUnitOfWorkOptions options, Action onDisposed = null)
    {
        Options = options ?? new AbpUnitOfWorkOptions();
        _onDisposed = onDisposed;
    }

    public void OnRollback(Action undo)
    {
        _undoActions.Add(undo);
    }

    public Task CompleteAsync(CancellationToken cancellationToken = default)
    {
        _undoActions.Clear();
        return Task.CompletedTask;
    }

    public Task RollbackAsync(CancellationToken cancellationToken = default)
    {
        for (var i = _undoActions.Count - 1; i >= 0; i--)
        {
            _undoActions[i]();
        }

        _undoActions.Clear();
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        _onDisposed?.Invoke();
    }
}
