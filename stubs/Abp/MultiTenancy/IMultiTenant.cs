// Stand-in for the ABP package Volo.Abp.MultiTenancy, which is not served here: marks an object that belongs to a tenant.
namespace Volo.Abp.MultiTenancy;

/// <summary>
/// An object owned by a tenant; a null TenantId means the host.
/// </summary>
public interface IMultiTenant
{
    Guid? TenantId { get; }
}
