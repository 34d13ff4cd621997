// Stand-in for the ABP package Volo.Abp.Ddd.Application, which is not served here: the base of services that create, read, list and delete one entity type.
using System.Linq.Dynamic.Core;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Application.Services;

/// <summary>
/// Create, get, list and delete for one entity type, mapping with ObjectMapper.
/// </summary>
public abstract class CrudAppService<TEntity, TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    : ApplicationService
    where TEntity : class, IEntity<TKey>
    where TGetOutputDto : IEntityDto<TKey>
    where TGetListOutputDto : IEntityDto<TKey>
{
    protected IRepository<TEntity, TKey> Repository { get; }

    protected IReadOnlyRepository<TEntity, TKey> ReadOnlyRepository { get; }

    protected CrudAppService(IRepository<TEntity, TKey> repository)
    {
        Repository = repository;
        ReadOnlyRepository = repository;
    }

    public virtual async Task<TGetOutputDto> GetAsync(TKey id)
    {
        var entity = await GetEntityByIdAsync(id);
        return MapToGetOutputDto(entity);
    }

    /// <summary>
    /// Checks the list policy, counts all entities, then returns the page the input asks for, sorted as it asks.
    /// </summary>
    public virtual async Task<PagedResultDto<TGetListOutputDto>> GetListAsync(TGetListInput input)
    {
        await CheckGetListPolicyAsync();

        var query = await ReadOnlyRepository.GetQueryableAsync();
        var totalCount = await AsyncExecuter.CountAsync(query);

        query = ApplySorting(query, input);
        query = ApplyPaging(query, input);
        var entities = await AsyncExecuter.ToListAsync(query);

        return new PagedResultDto<TGetListOutputDto>(totalCount, await MapToGetListOutputDtosAsync(entities));
    }

    /// <summary>
    /// Checks the create policy, maps the input to an entity, sets the current tenant and, for an empty Guid key, a new Guid; inserts it and returns it mapped.
    /// </summary>
    public virtual async Task<TGetOutputDto> CreateAsync(TCreateInput input)
    {
        await CheckCreatePolicyAsync();

        var entity = ObjectMapper.Map<TCreateInput, TEntity>(input);
        TryToSetTenantId(entity);
        EntityKeys.TrySetNewGuidId(entity);

        await Repository.InsertAsync(entity, autoSave: true);

        return MapToGetOutputDto(entity);
    }

    /// <summary>
    /// Deletes the entity with this id, if there is one.
    /// </summary>
    public virtual async Task DeleteAsync(TKey id)
    {
        await CheckDeletePolicyAsync();

        var query = await Repository.GetQueryableAsync();
        var entity = await AsyncExecuter.FirstOrDefaultAsync(query.Where(e => e.Id.Equals(id)));
        if (entity != null)
        {
            await Repository.DeleteAsync(entity, autoSave: true);
        }
    }

    /// <summary>
    /// The entity with this id; throws EntityNotFoundException when there is none.
    /// </summary>
    protected virtual Task<TEntity> GetEntityByIdAsync(TKey id)
    {
        return Repository.GetAsync(id);
    }

    /// <summary>
    /// A hook run before listing; no authorization is served here, so it allows everything.
    /// A service overrides it to refuse.
    /// </summary>
    protected virtual Task CheckGetListPolicyAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// A hook run before creating; no authorization is served here, so it allows everything.
    /// A service overrides it to refuse.
    /// </summary>
    protected virtual Task CheckCreatePolicyAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// A hook run before deleting; no authorization is served here, so it allows everything.
    /// A service overrides it to refuse.
    /// </summary>
    protected virtual Task CheckDeletePolicyAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Orders by the input's Sorting (dynamic LINQ) when it has one, otherwise by
    /// CreationTime descending when the entity has that property, otherwise by Id.
    /// </summary>
    protected virtual IQueryable<TEntity> ApplySorting(IQueryable<TEntity> query, TGetListInput input)
    {
        if (input is ISortedResultRequest sortedInput && !string.IsNullOrWhiteSpace(sortedInput.Sorting))
        {
            return query.OrderBy(sortedInput.Sorting);
        }

        if (typeof(TEntity).GetProperty("CreationTime") != null)
        {
            return query.OrderBy("CreationTime desc");
        }

        return query.OrderBy(e => e.Id);
    }

    /// <summary>
    /// Skips and takes as the input asks, when it is an IPagedResultRequest.
    /// </summary>
    protected virtual IQueryable<TEntity> ApplyPaging(IQueryable<TEntity> query, TGetListInput input)
    {
        if (input is IPagedResultRequest pagedInput)
        {
            return query.Skip(pagedInput.SkipCount).Take(pagedInput.MaxResultCount);
        }

        return query;
    }

    protected virtual TGetOutputDto MapToGetOutputDto(TEntity entity)
    {
        return ObjectMapper.Map<TEntity, TGetOutputDto>(entity);
    }

    protected virtual Task<List<TGetListOutputDto>> MapToGetListOutputDtosAsync(List<TEntity> entities)
    {
        return Task.FromResult(entities.Select(e => ObjectMapper.Map<TEntity, TGetListOutputDto>(e)).ToList());
    }

    /// <summary>
    /// Sets the entity's TenantId to the current tenant, when it is IMultiTenant and there is a current tenant.
    /// </summary>
    protected virtual void TryToSetTenantId(TEntity entity)
    {
        if (entity is IMultiTenant && CurrentTenant.Id.HasValue)
        {
            EntityKeys.TrySetProperty(entity, nameof(IMultiTenant.TenantId), CurrentTenant.Id);
        }
    }
}

/// <summary>
/// Create, get, list and delete for one entity type, with one DTO for every use.
/// </summary>
public abstract class CrudAppService<TEntity, TEntityDto, TKey>
    : CrudAppService<TEntity, TEntityDto, TEntityDto, TKey, PagedAndSortedResultRequestDto, TEntityDto, TEntityDto>
    where TEntity : class, IEntity<TKey>
    where TEntityDto : IEntityDto<TKey>
{
    protected CrudAppService(IRepository<TEntity, TKey> repository)
        : base(repository)
    {
    }
}
