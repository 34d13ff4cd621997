// Stand-in for the ABP package Volo.Abp.EventBus, which is not served here: the bus of a single process.
namespace Volo.Abp.EventBus.Distributed;

/// <summary>
/// The bus of a single process; it has nothing to do until a caller publishes.
/// </summary>
public class LocalDistributedEventBus : IDistributedEventBus
{
}
