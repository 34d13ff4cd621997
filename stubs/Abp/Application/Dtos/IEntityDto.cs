// Stand-in for the ABP package Volo.Abp.Ddd.Application.Contracts, which is not served here: a DTO with an Id.
namespace Volo.Abp.Application.Dtos;

/// <summary>
/// A DTO of an entity, carrying its Id.
/// </summary>
public interface IEntityDto<TKey>
{
    TKey Id { get; set; }
}
