// Stand-in for the ABP package Volo.Abp.Ddd.Domain, which is not served here: reading and writing entities of one type.
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories;

/// <summary>
/// Reads and writes entities of one type.
/// </summary>
public interface IRepository<TEntity, TKey> : IReadOnlyRepository<TEntity, TKey>
    where TEntity : class, IEntity<TKey>
{
    Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

    Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// Replaces the stored entities that have the same ids.
    /// </summary>
    Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// Deletes the entity: softly (IsDeleted) for an ISoftDelete entity while that filter is on, otherwise for good.
    /// </summary>
    Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

    Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// Deletes the entity for good, even a soft-deletable one.
    /// </summary>
    Task HardDeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
}
