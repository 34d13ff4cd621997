// Stand-in for the ABP package Volo.Abp.Ddd.Domain, which is not served here: the aggregate root base with creation, modification and deletion audit fields.
using Volo.Abp.Data;

namespace Volo.Abp.Domain.Entities.Auditing;

/// <summary>
/// An aggregate root with extra properties, a concurrency stamp, audit fields and soft deletion.
/// </summary>
public abstract class FullAuditedAggregateRoot<TKey> : IEntity<TKey>, ISoftDelete, IHasConcurrencyStamp
{
    public virtual TKey Id { get; protected set; }

    public virtual string ConcurrencyStamp { get; set; }

    public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; }

    public virtual DateTime CreationTime { get; set; }

    public virtual Guid? CreatorId { get; set; }

    public virtual DateTime? LastModificationTime { get; set; }

    public virtual Guid? LastModifierId { get; set; }

    public virtual bool IsDeleted { get; set; }

    public virtual Guid? DeleterId { get; set; }

    public virtual DateTime? DeletionTime { get; set; }

    protected FullAuditedAggregateRoot()
    {
        ConcurrencyStamp = Guid.NewGuid().ToString("N");
        ExtraProperties = new ExtraPropertyDictionary();
    }

    protected FullAuditedAggregateRoot(TKey id)
        : this()
    {
        Id = id;
    }
}
