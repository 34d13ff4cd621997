// Stand-in for the ABP package Volo.Abp.EventBus, which is not served here: the bus that events are published to.
namespace Volo.Abp.EventBus.Distributed;

/// <summary>
/// Resolved by services that publish nothing, so it declares no member.
/// </summary>
public interface IDistributedEventBus
{
}
