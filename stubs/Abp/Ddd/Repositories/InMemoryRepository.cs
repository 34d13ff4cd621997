// Stand-in for ABP's Entity Framework Core repository (package Volo.Abp.EntityFrameworkCore), which is not served here: keeps the entities of one type in memory.
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace Volo.Abp.Domain.Repositories;

/// <summary>
/// Keeps entities in a list for the repository's lifetime (register it as a singleton).
/// ISoftDelete entities marked deleted are hidden while the ISoftDelete filter is on;
/// IMultiTenant entities of other tenants are hidden while the IMultiTenant filter is on.
/// An unset CreationTime is set on insert. Writes made while a transactional unit of work is
/// current are undone when that unit rolls back.
/// </summary>
public class InMemoryRepository<TEntity, TKey> : IRepository<TEntity, TKey>
    where TEntity : class, IEntity<TKey>
{
    private readonly List<TEntity> _entities = new();
    private readonly object _lock = new();

    protected IDataFilter DataFilter { get; }

    protected ICurrentTenant CurrentTenant { get; }

    protected IUnitOfWorkManager UnitOfWorkManager { get; }

    public InMemoryRepository(IDataFilter dataFilter, ICurrentTenant currentTenant, IUnitOfWorkManager unitOfWorkManager)
    {
        DataFilter = dataFilter;
        CurrentTenant = currentTenant;
        UnitOfWorkManager = unitOfWorkManager;
    }

    public Task<IQueryable<TEntity>> GetQueryableAsync()
    {
        lock (_lock)
        {
            // The filtered entities are copied to a list at the time of the call, so the returned
            // query does not see later inserts, updates or deletes, unlike EF Core, whose query
            // reads the database when it is enumerated.
            return Task.FromResult(_entities.Where(IsVisible).ToList().AsQueryable());
        }
    }

    public async Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryableAsync();
        return query.FirstOrDefault(e => e.Id.Equals(id))
            ?? throw new EntityNotFoundException(typeof(TEntity), id);
    }

    public Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            Add(entity);
        }

        return Task.FromResult(entity);
    }

    public Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            foreach (var entity in entities)
            {
                Add(entity);
            }
        }

        return Task.CompletedTask;
    }

    public Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            foreach (var entity in entities)
            {
                var index = IndexOf(entity.Id);
                if (index < 0)
                {
                    throw new EntityNotFoundException(typeof(TEntity), entity.Id);
                }

                var old = _entities[index];
                // The given entity is swapped in as it is, with its ConcurrencyStamp neither
                // checked nor renewed, whereas ABP's EF Core repository gives an updated entity a
                // new stamp and throws when the stamp it holds is stale.
                _entities[index] = entity;
                OnRollback(() => _entities[_entities.IndexOf(entity)] = old);
            }
        }

        return Task.CompletedTask;
    }

    public Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            Delete(entity, DataFilter.IsEnabled<ISoftDelete>());
        }

        return Task.CompletedTask;
    }

    public Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        var soft = DataFilter.IsEnabled<ISoftDelete>();
        lock (_lock)
        {
            foreach (var entity in entities)
            {
                Delete(entity, soft);
            }
        }

        return Task.CompletedTask;
    }

    public Task HardDeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            Delete(entity, false);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Whether the active filters let the entity through.
    /// </summary>
    protected virtual bool IsVisible(TEntity entity)
    {
        if (entity is ISoftDelete softDelete && softDelete.IsDeleted && DataFilter.IsEnabled<ISoftDelete>())
        {
            return false;
        }

        if (entity is IMultiTenant multiTenant && DataFilter.IsEnabled<IMultiTenant>() && multiTenant.TenantId != CurrentTenant.Id)
        {
            return false;
        }

        return true;
    }

    private void Add(TEntity entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        EntityKeys.TrySetNewGuidId(entity);
        if (IndexOf(entity.Id) >= 0)
        {
            throw new InvalidOperationException($"An entity of type {typeof(TEntity).Name} with id {entity.Id} already exists.");
        }

        // Only FullAuditedAggregateRoot entities get a creation time in this stub, while ABP sets
        // it on any entity that implements IHasCreationTime.
        if (entity is FullAuditedAggregateRoot<TKey> audited && audited.CreationTime == default)
        {
            audited.CreationTime = DateTime.Now;
        }

        _entities.Add(entity);
        OnRollback(() => _entities.Remove(entity));
    }

    private void Delete(TEntity entity, bool soft)
    {
        ArgumentNullException.ThrowIfNull(entity);
        var index = IndexOf(entity.Id);
        if (index < 0)
        {
            return;
        }

        var stored = _entities[index];
        if (soft && entity is ISoftDelete)
        {
            var wasDeleted = ((ISoftDelete)stored).IsDeleted;
            var deletionTime = (stored as FullAuditedAggregateRoot<TKey>)?.DeletionTime;
            EntityKeys.TrySetProperty(stored, nameof(ISoftDelete.IsDeleted), true);
            EntityKeys.TrySetProperty(stored, "DeletionTime", (DateTime?)DateTime.Now);
            OnRollback(() =>
            {
                EntityKeys.TrySetProperty(stored, nameof(ISoftDelete.IsDeleted), wasDeleted);
                EntityKeys.TrySetProperty(stored, "DeletionTime", deletionTime);
            });
            return;
        }

        _entities.RemoveAt(index);
        OnRollback(() => _entities.Insert(index, stored));
    }

    /// <summary>
    /// Has the current transactional unit of work, if any, run the undo (under the lock) on rollback.
    /// </summary>
    private void OnRollback(Action undo)
    {
        if (UnitOfWorkManager.Current is { Options.IsTransactional: true } unitOfWork)
        {
            unitOfWork.OnRollback(() =>
            {
                lock (_lock)
                {
                    undo();
                }
            });
        }
    }

    private int IndexOf(TKey id)
    {
        return _entities.FindIndex(e => EqualityComparer<TKey>.Default.Equals(e.Id, id));
    }
}
