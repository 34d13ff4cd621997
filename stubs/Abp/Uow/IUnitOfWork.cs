// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: a unit of work that is completed or rolled back.
namespace Volo.Abp.Uow;

/// <summary>
/// A unit of work; it records whether it was completed, rolled back and disposed.
/// </summary>
public interface IUnitOfWork : IDisposable
{
    AbpUnitOfWorkOptions Options { get; }

    bool IsCompleted { get; }

    bool IsRolledBack { get; }

    bool IsDisposed { get; }

    Task CompleteAsync(CancellationToken cancellationToken = default);

    Task RollbackAsync(CancellationToken cancellationToken = default);
}
