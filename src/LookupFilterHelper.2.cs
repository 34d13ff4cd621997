using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Linq.Dynamic.Core;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 动态查询转换服务 (Dynamic filter conversion service) implementing ILookupFilterHelper.
    /// Handles composite query logic. (处理复合查询逻辑)
    /// </summary>
    public class LookupFilterHelper : ILookupFilterHelper, ISingletonDependency
    {

        /// <summary>
        /// Converts a dictionary of key-value pairs into a LINQ Dynamic Filter Expression. (将 Key-Value 字典转换为 LINQ 动态过滤表达式)
        /// 将键值对 Dictionary 转换为过滤条件表达式  
        /// </summary>
        public Task<string> AndFilterToPredicate(Dictionary<string, object> keyValuePair)
        {
            // An empty string means no filter; callers must treat it as match-all.
            if (keyValuePair == null || keyValuePair.Count == 0) return Task.FromResult(string.Empty);

            StringBuilder predicateBuilder = new StringBuilder();

            foreach (var (field,value) in keyValuePair)
            {
                // Null, blank-keyed and blank-valued entries are skipped, so an all-blank input
                // also yields an empty string.
                if (string.IsNullOrWhiteSpace(field) || value == null || string.IsNullOrWhiteSpace(value.ToString()))
                    continue;

                var member = field.Trim();
                // Field names must be dotted identifiers, e.g. Order.Customer_Name, so raw text
                // cannot be spliced into the expression as a member.
                if (!IsMemberPath(member))
                    throw new ArgumentException($"无效的字段名称: {member}", nameof(keyValuePair));

                string queryPart = "";

                switch (value)
                {
                    // Only int and bool get exact-match comparisons; long, decimal, enums and
                    // others fall through to Contains on their text.
                    case int intValue:
                        queryPart = $"{member}.Equals({intValue})";
                        break;

                    case bool boolValue:
                        // Lowercased because bool.ToString() gives "True"/"False".
                        queryPart = $"{member}.Equals({boolValue.ToString().ToLower()})";
                        break;

                    default:
                        // Backslashes are escaped before quotes so the escape added for a quote is
                        // not doubled, e.g. a"b becomes a\"b.
                        var text = value.ToString()?.Trim().Replace("\\", "\\\\").Replace("\"", "\\\"");
                        queryPart = $"{member}.Contains(\"{text}\")";
                        break;
                }

                if (predicateBuilder.Length > 0)
                    predicateBuilder.Append(" and ");

                predicateBuilder.Append(queryPart);
            }

            return Task.FromResult(predicateBuilder.ToString()); // 返回生成的表达式
        }

        private static bool IsMemberPath(string field)
        {
            foreach (var segment in field.Split('.'))
            {
                // Each segment must start with a letter or underscore, so "a..b", ".a" and "1a"
                // are rejected.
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
