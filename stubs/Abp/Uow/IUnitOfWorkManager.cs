// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: starts units of work.
namespace Volo.Abp.Uow;

/// <summary>
/// Starts units of work.
/// </summary>
public interface IUnitOfWorkManager
{
    /// <summary>
    /// The unit of work begun last in this async flow and not yet disposed, or null.
    /// </summary>
    IUnitOfWork Current { get; }

    /// <summary>
    /// Starts a unit of work with the given options.
    /// </summary>
    IUnitOfWork Begin(AbpUnitOfWorkOptions options, bool requiresNew = false);
}
