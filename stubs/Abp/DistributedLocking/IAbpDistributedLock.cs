// Stand-in for the ABP package Volo.Abp.DistributedLocking.Abstractions, which is not served here: the lock the services take.
namespace Volo.Abp.DistributedLocking;

/// <summary>
/// Injected by services that call none of its members, so it declares none.
/// </summary>
public interface IAbpDistributedLock
{
}
