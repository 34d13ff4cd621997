using System.Threading.Tasks;
using System.Collections.Generic;

namespace Oblalix.Web.Foundation;
/// <summary>
/// 用于跨项目处理。OneAppService接口中的方法跳过AOP验证和授权，直接查询数据库。
/// </summary>
public interface IPureAppService<TEntityDto, TKey> where TEntityDto : class
{
    /// <summary>
    /// 这是跨模块需求。
    /// ence模块和某个上层模块共用。UI提供跨模块Controller。
    /// 底层不加禁用标记，
    /// 外层App参照Ence项目添加禁用标记
    /// </summary>
    /// <returns></returns>
    Task<int> CreateManyItemAsync(IEnumerable<TEntityDto> createInputs);

    /// <summary>
    /// 这是跨模块需求。
    /// enc模块和某个上层模块共用。UI提供跨模块Controller。
    /// 底层不加禁用标记，
    /// 外层App参照Ence项目添加禁用标记
    /// </summary>
    /// <returns></returns>
    Task<bool> HardDeleteAsync(TKey id);

    /// <summary>
    /// 这是跨模块需求。
    /// Ence模块和某个上层模块共用。UI提供跨模块Controller。
    /// 底层不加禁用标记，
    /// 外层App参照Ence项目添加禁用标记
    /// </summary>
    /// <returns></returns>
    Task<int> HardDeleteManyAsync(IEnumerable<TKey> ids);

    /// <summary>
    /// 获取详情。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<OptionalResult<TEntityDto>> GetDetailAsync(TKey id);
}
