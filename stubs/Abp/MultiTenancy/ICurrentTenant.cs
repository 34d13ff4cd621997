// Stand-in for the ABP package Volo.Abp.MultiTenancy, which is not served here: the tenant the current code runs for.
namespace Volo.Abp.MultiTenancy;

/// <summary>
/// The current tenant; Id is null for the host.
/// </summary>
public interface ICurrentTenant
{
    Guid? Id { get; }

    /// <summary>
    /// Switches to another tenant until the returned scope is disposed.
    /// </summary>
    IDisposable Change(Guid? id);
}
