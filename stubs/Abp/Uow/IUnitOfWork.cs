// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: a unit of work that is completed or rolled back.
namespace Volo.Abp.Uow;

/// <summary>
/// A unit of work; a rollback undoes the writes recorded with <see cref="OnRollback"/>.
/// </summary>
public interface IUnitOfWork : IDisposable
{
    AbpUnitOfWorkOptions Options { get; }

    /// <summary>
    /// Records how to undo a write; a rollback runs these in reverse order, a completion drops them.
    /// </summary>
    void OnRollback(Action undo);

    Task CompleteAsync(CancellationToken cancellationToken = default);

    Task RollbackAsync(CancellationToken cancellationToken = default);
}
