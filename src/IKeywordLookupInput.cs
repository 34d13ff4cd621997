using System;
using System.Collections.Generic;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 查找关键字的查询入参
    /// </summary>
    public interface IKeywordLookupInput
    {
        /// <summary>
        /// 如果有能基类Filter的情况
        /// </summary>
        Dictionary<string, object> AndFilter { get; set; }

        /// <summary>
        /// filter
        /// </summary>
        string? Filter { get; set; }
        /// <summary>
        /// 主要是key,value,Comparison的
        /// </summary>
        string Predicate { get; set; }
    }
}
