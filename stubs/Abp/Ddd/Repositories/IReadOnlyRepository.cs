// Stand-in for the ABP package Volo.Abp.Ddd.Domain, which is not served here: reading entities of one type.
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories;

/// <summary>
/// Reads entities of one type; the active data filters apply.
/// </summary>
public interface IReadOnlyRepository<TEntity, TKey>
    where TEntity : class, IEntity<TKey>
{
    /// <summary>
    /// A query over the entities the data filters let through.
    /// </summary>
    Task<IQueryable<TEntity>> GetQueryableAsync();

    /// <summary>
    /// The entity with this id; throws EntityNotFoundException when there is none.
    /// </summary>
    Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);
}
