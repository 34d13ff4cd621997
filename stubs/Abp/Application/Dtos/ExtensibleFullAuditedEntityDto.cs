// Stand-in for the ABP package Volo.Abp.Ddd.Application.Contracts, which is not served here: a DTO with extra properties and all audit fields.
using Volo.Abp.Data;

namespace Volo.Abp.Application.Dtos;

/// <summary>
/// A DTO carrying the Id, extra properties and the creation, modification and deletion audit fields.
/// </summary>
public abstract class ExtensibleFullAuditedEntityDto<TKey> : IEntityDto<TKey>
{
    public TKey Id { get; set; }

    public ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();

    public DateTime CreationTime { get; set; }

    public Guid? CreatorId { get; set; }

    public DateTime? LastModificationTime { get; set; }

    public Guid? LastModifierId { get; set; }

    public bool IsDeleted { get; set; }

    public Guid? DeleterId { get; set; }

    public DateTime? DeletionTime { get; set; }
}
