/*
 * Adds bulk creation, an optional-result detail lookup and permanent deletion to the ABP CRUD
 * application service, all going through the repository of TEntity. Bulk creation maps DTOs to
 * entities, lets the base service assign the tenant to each one, then inserts them in saved
 * batches. Both delete methods first load the matching entities through a repository queryable.
 * They then delete them with the soft-delete filter switched off around the call. The many-id
 * variant also lifts the tenant filter when the caller is the host.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 应用服务基类
/// 封装常用的CRUD操作
/// </summary>
/// <typeparam name="TEntity">实体类型</typeparam>
/// <typeparam name="TEntityDto">实体DTO类型</typeparam>
/// <typeparam name="TKey">主键类型</typeparam>
public abstract class PureAppService<TEntity, TEntityDto, TKey> : CrudAppService<TEntity, TEntityDto, TKey>,
    IPureAppService<TEntityDto, TKey>
    where TEntity : class, IEntity<TKey>
    where TEntityDto : class, IEntityDto<TKey>
{
    #region 属性

    /// <summary>
    /// AppHelper 辅助类
    /// </summary>
    public IAppHelper AppHelper => LazyServiceProvider.LazyGetRequiredService<IAppHelper>();

    /// <summary>
    /// FakeHelper 辅助类
    /// </summary>
    public IFakeHelper FakeHelper => LazyServiceProvider.LazyGetRequiredService<IFakeHelper>();

    /// <summary>
    /// 菜单权限名称,可以提供多个同样的权限名称，用","隔开
    /// 用在非自定义的方法中
    /// </summary>
    protected virtual string? MenuPolicyName { get; set; }

    #endregion
    #region 构造函数

    /// <summary>
    /// 使用实体仓储构造应用服务
    /// </summary>
    protected PureAppService(IRepository<TEntity, TKey> repository) : base(repository)
    {
    }

    #endregion
    #region CreateMany

    /// <summary>
    /// 创建多个实体时的分批插入大小,避免单次插入过多数据导致内存压力或超时
    /// </summary>
    protected virtual int CreateManyBatchSize => 100;

    /// <summary>
    /// 创建多个实体。
    /// 插入前会统一处理自定义数据过滤需要的租户归属，然后按批次调用仓储批量插入。
    /// </summary>
    [HttpPost]
    [RemoteService(IsEnabled = true, IsMetadataEnabled = true)]
    public virtual async Task<int> CreateManyItemAsync(IEnumerable<TEntityDto> createInputs)
    {
        // The create permission is checked before any mapping, so an unauthorized caller fails
        // without touching the repository; a null input is treated as an empty sequence.
        await CheckCreatePolicyAsync();
        var entities = ObjectMapper.Map<IEnumerable<TEntityDto>, List<TEntity>>(createInputs ?? []);
        entities ??= [];
        if (entities.Count == 0)
        {
            return 0;
        }

        // Tenant assignment runs over the whole list before the first insert, so every batch is
        // inserted with its tenant already set.
        foreach (var entity in entities)
        {
            TryToSetTenantId(entity);
        }

        // With 250 entities and a batch size of 100, GetRange takes (0,100), (100,100) and
        // (200,50); the Math.Min keeps the last range inside the list.
        for (var offset = 0; offset < entities.Count; offset += CreateManyBatchSize)
        {
            var batch = entities.GetRange(offset, Math.Min(CreateManyBatchSize, entities.Count - offset));
            // autoSave saves each batch as it is inserted, so a failure in a later batch leaves
            // earlier batches stored unless an enclosing unit of work rolls them back.
            await Repository.InsertManyAsync(batch, autoSave: true);
        }

        // Returns the number of mapped entities, which are all inserted once the loop completes
        // without throwing.
        return entities.Count;
    }

    #endregion
    #region Get

    /// <summary>
    /// 获取一个详情
    /// </summary>
    [HttpGet]
    [RemoteService(IsEnabled = true, IsMetadataEnabled = true)]
    public virtual async Task<OptionalResult<TEntityDto>> GetDetailAsync(TKey id)
    {
        var rtn = new OptionalResult<TEntityDto>();
        // Reads through the read-only repository, so a missing id yields an empty result rather
        // than an entity-not-found exception.
        var q = await ReadOnlyRepository.GetQueryableAsync();
        q = q.Where(x => x.Id.Equals(id));
        var entity = await AsyncExecuter.FirstOrDefaultAsync(q);
        if (entity == null)
    {
        rtn.HasResult = false;
        rtn.Result = null;
    }
    else
    {
        // HasResult is set only on the miss path.
        rtn.Result = MapToGetOutputDto(entity);
    }

        return rtn;
    }

    #endregion
    #region Delete

    /// <summary>
    /// 永久删除
    /// </summary>
    [HttpDelete]
    [RemoteService(IsEnabled = true, IsMetadataEnabled = true)]
    public virtual async Task<bool> HardDeleteAsync(TKey id)
    {
        ArgumentNullException.ThrowIfNull(id);
        try
        {
            // The lookup runs while the soft-delete filter is still active, so a row that is
            // already soft-deleted is not found and the method returns false.
            var q = await Repository.GetQueryableAsync();
            q = q.Where(x => x.Id.Equals(id));
            var entity = await AsyncExecuter.FirstOrDefaultAsync(q);
            if (entity == null)
            {
                return false;
            }

            // 忽略软删除过滤,强制物理删除
            if (entity is ISoftDelete)
            {
                // 临时禁用软删除过滤器,执行物理删除
                using (DataFilter.Disable<ISoftDelete>())
                {
                    await Repository.DeleteAsync(entity);
                }
            }
            else
            {
                await Repository.DeleteAsync(entity);
            }

            return true;
        }
        catch (Exception ex)
        {
            // Any failure, including one from the delete itself, is rethrown as a user-facing
            // message that carries the original exception text, logged at warning level.
            throw new UserFriendlyException("删除记录失败: " + ex.Message, logLevel: LogLevel.Warning);
        }
    }

    /// <summary>
    /// 永久删除多个
    /// </summary>
    [HttpDelete]
    [RemoteService(IsEnabled = true, IsMetadataEnabled = true)]
    public virtual async Task<int> HardDeleteManyAsync(IEnumerable<TKey> ids)
    {
        // 宿主下禁用租户过滤器以确保能找到所有租户的数据进行删除,租户下仅限当前租户的数据
        using (CurrentTenant.Id == null ? DataFilter.Disable<IMultiTenant>() : null)
        {
            // 直接通过ID删除，不依赖GetListAsync的过滤机制
            var queryable = await Repository.GetQueryableAsync();
            // All matching rows are loaded into memory in one query, and their count becomes the
            // return value; ids with no matching row are simply not counted.
            var result = await AsyncExecuter.ToListAsync(
                queryable.Where(x => ids.Contains(x.Id))
            );

            var deletedCount = result.Count;
            if (!result.Any())
            {
                return deletedCount;
            }
            
            // 忽略软删除过滤,强制物理删除
            if (typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)))
            {
                // 临时禁用软删除过滤器,执行物理删除
                using (DataFilter.Disable<ISoftDelete>())
                {
                    await Repository.DeleteManyAsync(result);
                }
            }
            else
            {
                await Repository.DeleteManyAsync(result);
            }

            return deletedCount;
        }
    }

    #endregion
}
