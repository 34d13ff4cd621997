/*
 * Turns a field-to-value dictionary into a predicate string joined by " and ". int and bool values
 * become Equals tests; every other value becomes a Contains test on its trimmed ToString text,
 * with backslashes and double quotes escaped. Field names must be dotted identifier paths before
 * they are placed in the text, and entries with blank keys or blank values are silently dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 查找过滤器助手接口
    /// 提供动态Where条件构建能力，常用于动态查询、下拉筛选等场景
    /// </summary>
    public interface ILookupFilterHelper
    {
        /// <summary>
        /// 构建AND连接的过滤条件字符串
        /// 支持 string（模糊匹配）、int（精确匹配）、bool（精确匹配）三种类型的字典Value
        /// </summary>
        /// <param name="keyValuePair">字段名→值的键值对字典，每个条件之间用" and "连接</param>
        /// <returns>构建好的Where条件字符串，如：Name.Contains("张") and Age.Equals(18)</returns>
        Task<string> AndFilterToPredicate(Dictionary<string, object> keyValuePair);
    }

    /// <summary>
    /// 查找过滤器助手实现
    /// 根据传入的键值对字典，自动构建 Where 查询条件字符串
    /// 典型应用场景：Select2下拉选择控件的模糊查询实现
    /// </summary>
    public class LookupFilterHelper : ILookupFilterHelper,ISingletonDependency
    {
        public LookupFilterHelper() { }

        /// <summary>
        /// 将键值对字典转换为AND连接的Where过滤条件字符串
        /// - string类型 → Contains模糊匹配 (字符串解析值 = "Contains(\"value\")")
        /// - int类型 → Equals精确匹配 (解析值 = "Equals(value)")
        /// - bool类型 → Equals精确匹配 (解析值 = "Equals(value)")
        /// </summary>
        /// <param name="keyValuePair">筛选条件的键值对字典</param>
        /// <returns>异步结果，返回构建好的过滤条件字符串</returns>
        public Task<string> AndFilterToPredicate(Dictionary<string, object> keyValuePair)
        {
            // A null or empty dictionary yields an empty string rather than an exception, as does
            // a dictionary whose entries are all skipped below.
            if (keyValuePair == null || keyValuePair.Count == 0)
            {
                return Task.FromResult(string.Empty);
            }

            var sb = new StringBuilder();
            foreach (var (key, value) in keyValuePair)
            {
                if (string.IsNullOrWhiteSpace(key) || value == null) continue;
                var valueStr = value.ToString()?.Trim();
                if (string.IsNullOrWhiteSpace(valueStr)) continue;

                if (!IsMemberPath(key.Trim()))
                    throw new ArgumentException($"无效的字段名称: {key.Trim()}", nameof(keyValuePair));

                // 根据值类型决定匹配方式
                string valueExpression;
                // Matches on the runtime type of the boxed value, so only an exact int or bool is
                // compared with Equals; a long, decimal or enum falls to Contains with its string
                // form. For example, {Name: 张, Age: 18} gives Name.Contains("张") and
                // Age.Equals(18), in the dictionary's enumeration order.
                switch (value)
                {
                    case int intVal:
                        valueExpression = $"{key}.Equals({intVal})";
                        break;
                    case bool boolVal:
                        // Written out explicitly because bool.ToString produces "True" or "False".
                        valueExpression = $"{key}.Equals({(boolVal ? "true" : "false")})";
                        break;
                    default:
                        // 默认使用字符串模糊匹配 Contains，对反斜杠与双引号进行转义
                        var escapedValue = valueStr.Replace("\\", "\\\\").Replace("\"", "\\\"");
                        valueExpression = $"{key}.Contains(\"{escapedValue}\")";
                        break;
                }

                if (sb.Length > 0)
                {
                    sb.Append(" and ");
                }

                sb.Append(valueExpression);
            }
            return Task.FromResult(sb.ToString());
        }

        private static bool IsMemberPath(string field)
        {
            foreach (var segment in field.Split('.'))
            {
                // Each dot-separated segment must start with a letter or underscore and contain
                // only letters, digits or underscores. "Owner.Name" passes, "a..b" fails on its
                // empty segment, and "1x" and "Name)" fail as well.
                if (segment.Length == 0 || !(char.IsLetter(segment[0]) || segment[0] == '_'))
                    return false;

                foreach (var c in segment)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_')
                        return false;
                }
            }
            return true;
        }
    }
}
