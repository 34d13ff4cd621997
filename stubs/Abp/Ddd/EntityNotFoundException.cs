// Stand-in for the ABP package Volo.Abp.Ddd.Domain, which is not served here: thrown when an entity looked up by id does not exist.
namespace Volo.Abp.Domain.Entities;

/// <summary>
/// No entity of EntityType with the given Id was found.
/// </summary>
public class EntityNotFoundException : AbpException
{
    public Type EntityType { get; set; }

    public object Id { get; set; }

    public EntityNotFoundException(Type entityType, object id)
        : base($"Entity not found: {entityType?.FullName} with id {id}")
    {
        EntityType = entityType;
        Id = id;
    }
}
