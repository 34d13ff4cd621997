// Stand-in for the ABP package Volo.Abp.MultiTenancy, which is not served here: the current tenant, kept per async flow.
namespace Volo.Abp.MultiTenancy;

/// <summary>
/// Keeps the current tenant id in an AsyncLocal.
/// </summary>
public class CurrentTenant : ICurrentTenant
{
    private static readonly AsyncLocal<Guid?> Current = new();

    public Guid? Id => Current.Value;

    public IDisposable Change(Guid? id)
    {
        var previous = Current.Value;
        Current.Value = id;
        return new DisposeAction(() => Current.Value = previous);
    }
}
