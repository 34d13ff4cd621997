using System;

namespace Oblalix.Net.Core
{
    /// <summary>
    /// 接口元数据，Number 为接口编号，由 ApiMetadataResponseHeaderFilter 写入 X-Api-Number 响应头
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class ApiMetadataAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="number">接口编号</param>
        public ApiMetadataAttribute(string number = null)
        {
            Number = number;
        }

        /// <summary>
        /// 接口编号
        /// </summary>
        public string Number { get; set; }
    }
}
