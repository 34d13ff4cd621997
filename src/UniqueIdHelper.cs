/*
 * Wraps an IdGen IdGenerator built once from the configured WorkerId and hands out its ids as
 * decimal strings; as a singleton, the whole container shares one generator.
 */
using IdGen;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 基础设施-雪花算法
    /// </summary>
    /// <see href="https://learn.microsoft.com/zh-cn/dotnet/core/extensions/workers"/>
    /// <see href="https://learn.microsoft.com/zh-cn/aspnet/core/fundamentals/configuration/options?view=aspnetcore-8.0#options-interfaces"/>
    public interface IUniqueIdHelper
    {
        /// <summary>
        /// 生成雪花算法唯一字符串ID
        /// </summary>
        /// <returns></returns>
        Task<string> CreateUniqueIdAsync();
    }

    /// <summary>
    /// 基础设施-唯一标识ID助手类（雪花算法）：通用雪花算法ID生成器
    /// </summary>
    public class UniqueIdHelper : IUniqueIdHelper, ISingletonDependency
    {
        private readonly IdGenerator _idGenerator;

        public UniqueIdHelper(IOptions<UniqueIdOptions> options)
        {
            int workerId = options.Value.WorkerId;
            // The generator id is part of every id, so instances running at the same time need
            // distinct WorkerId settings to avoid producing equal ids.
            _idGenerator = new IdGenerator(workerId);
        }

        /// <summary>
        /// 生成雪花算法唯一字符串ID
        /// </summary>
        public Task<string> CreateUniqueIdAsync()
        {
            // CreateId runs synchronously; the long is formatted as a decimal string and wrapped
            // in a completed task.
            return Task.FromResult(_idGenerator.CreateId().ToString());
        }
    }

    /// <summary>
    /// WorkerId配置类：使用依赖注入可以映射到任何类型
    /// </summary>
    public class UniqueIdOptions
    {
        /// <summary>
        /// Stays 0 when configuration binds no value.
        /// </summary>
        public int WorkerId { get; set; }
    }
}
