// Stand-in for the ABP package Volo.Abp.Ddd.Domain, which is not served here: an entity with a key.
namespace Volo.Abp.Domain.Entities;

/// <summary>
/// An entity identified by an Id of type TKey.
/// </summary>
public interface IEntity<TKey>
{
    TKey Id { get; }
}
