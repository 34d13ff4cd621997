using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Generic over TKey, so one contract serves entities with any id type.
/// </summary>
public interface IOneAppService<TKey>
    : IApplicationService
{
    /// <summary>
    /// 批量删除
    /// </summary>
    Task<int> DeleteManyAsync(IEnumerable<TKey> ids);

    /// <summary>
    /// 指定Id删除
    /// </summary>
    Task DeleteAsync(TKey id);
}

/// <summary>
/// The contract of OneAppService; it adds nothing to <see cref="IOneAppService{TKey}"/>.
/// </summary>
public interface IOneAppService<TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    : IOneAppService<TKey>
{
}
