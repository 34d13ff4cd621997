// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: a plain unit of work that records what happened to it.
namespace Volo.Abp.Uow;

/// <summary>
/// Records completion, rollback and disposal; there is no database transaction behind it.
/// </summary>
public class UnitOfWork : IUnitOfWork
{
    public AbpUnitOfWorkOptions Options { get; }

    public bool IsCompleted { get; private set; }

    public bool IsRolledBack { get; private set; }

    public bool IsDisposed { get; private set; }

    public UnitOfWork(AbpUnitOfWorkOptions options)
    {
        Options = options ?? new AbpUnitOfWorkOptions();
    }

    public Task CompleteAsync(CancellationToken cancellationToken = default)
    {
        if (IsRolledBack || IsDisposed)
        {
            throw new InvalidOperationException("A unit of work that was rolled back or disposed cannot be completed.");
        }

        IsCompleted = true;
        return Task.CompletedTask;
    }

    public Task RollbackAsync(CancellationToken cancellationToken = default)
    {
        IsRolledBack = true;
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        IsDisposed = true;
    }
}
