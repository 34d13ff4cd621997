/*
 * Passes TGetOutputDto twice and TCreateInput twice to the wider generic base, so services that
 * use one DTO per role declare fewer type arguments.
 */
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Oblalix.Web.Foundation;

public abstract class OneAppService<TEntity, TGetOutputDto, TKey, TGetListInput, TCreateInput> :
    OneAppService<TEntity, TGetOutputDto, TGetOutputDto, TKey, TGetListInput, TCreateInput, TCreateInput>
    where TEntity : class, IEntity<TKey>, ISoftDelete
    where TGetOutputDto : IEntityDto<TKey>
{
    /// <summary>
    /// Only forwards the repository; all behaviour lives in the base class.
    /// </summary>
    protected OneAppService(IRepository<TEntity, TKey> repository) : base(repository)
    {
    }
}
