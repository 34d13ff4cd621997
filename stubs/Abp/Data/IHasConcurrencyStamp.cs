// Stand-in for the ABP package Volo.Abp.Data, which is not served here: an object carrying an optimistic concurrency stamp.
namespace Volo.Abp.Domain.Entities;

/// <summary>
/// Carries a stamp that changes on every write, for optimistic concurrency.
/// </summary>
public interface IHasConcurrencyStamp
{
    string ConcurrencyStamp { get; set; }
}
