// Stand-in for the ABP package Volo.Abp.DistributedLocking.Abstractions, which is not served here: the in-process lock.
namespace Volo.Abp.DistributedLocking;

/// <summary>
/// The lock of a single process; it has nothing to do until a caller takes a lock.
/// </summary>
public class LocalAbpDistributedLock : IAbpDistributedLock
{
}
