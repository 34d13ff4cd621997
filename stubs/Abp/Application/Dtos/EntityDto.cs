// Stand-in for the ABP package Volo.Abp.Ddd.Application.Contracts, which is not served here: the base DTO with an Id.
namespace Volo.Abp.Application.Dtos;

/// <summary>
/// A DTO of an entity, carrying its Id.
/// </summary>
public abstract class EntityDto<TKey> : IEntityDto<TKey>
{
    public TKey Id { get; set; }
}
