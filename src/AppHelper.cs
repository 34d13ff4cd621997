/*
 * Bundles small application-level utilities behind IAppHelper as a singleton. Unique id strings
 * come from the injected IUniqueIdHelper. A random 18-character identity-number string is built
 * locally, with its last character computed from the first 17 digits. Text is HTML-encoded and its
 * line breaks are swapped for a caller-chosen string. The calling member's name is echoed back,
 * and a string localizer for BaseLocalizationResource is created from the injected factory. The
 * methods share no mutable state beyond the two injected services.
 */
using IdGen;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Localization;
using Oblalix.Web.Foundation;
using System.Text.RegularExpressions;
using System.Web;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 应用助手服务接口
    /// 提供各种常用的应用级工具方法，包括ID生成、字符串处理、本地化资源等
    /// </summary>
    public interface IAppHelper
    {
        /// <summary>
        /// 常用的系统唯一性字符串
        /// </summary>
        /// <returns></returns>
        Task<string> CreateUniqueIdAsync();
        /// <summary>
        /// 创建身份证号码
        /// </summary>
        Task<string> CreateIdCodeAsync();
        /// <summary>
        /// 将环境换行符替换为指定字符串
        /// </summary>
        /// <param name="str">原始字符串</param>
        /// <param name="replaceStr">替换字符串</param>
        /// <returns>处理后的字符串</returns>
        string ReplaceEnvironmentNewline(string str, string replaceStr);
        /// <summary>
        /// 获取当前调用方法的名称指定格式的值
        /// </summary>
        /// <param name="callerMemberName">调用者成员名称（可选）</param>
        /// <returns>格式化的值字符串</returns>
        string GetValue([CallerMemberName] string callerMemberName = "");

        /// <summary>
        /// 获取基础本地化资源的字符串本地化器
        /// </summary>
        /// <returns>本地化器</returns>
        IStringLocalizer BaseStringLocalizer();
    }

    /// <summary>
    /// 应用助手服务实现：通用的应用级工具类
    /// 属于基础设施层，不承载任何业务规则；Web 与 HttpApi 共享（去重）。
    /// </summary>
    public class AppHelper : IAppHelper, ISingletonDependency
    {
        /// <summary>
        /// 唯一标识ID生成器：使用雪花算法服务生成唯一ID
        /// </summary>
        private readonly IUniqueIdHelper _uniqueIdHelper;

        /// <summary>
        /// 本地化资源工厂：用于创建字符串本地化器
        /// </summary>
        private readonly IStringLocalizerFactory _stringLocalizerFactory;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="uniqueIdHelper">唯一标识ID生成器</param>
        /// <param name="stringLocalizerFactory">本地化资源工厂</param>
        public AppHelper(IUniqueIdHelper uniqueIdHelper, IStringLocalizerFactory stringLocalizerFactory)
        {
            _uniqueIdHelper = uniqueIdHelper;
            _stringLocalizerFactory = stringLocalizerFactory;
        }

        /// <summary>
        /// 创建唯一标识ID：使用雪花算法生成全局唯一的字符串ID
        /// </summary>
        /// <returns>唯一ID字符串</returns>
        public async Task<string> CreateUniqueIdAsync()
        {
            // Passes straight through to the snowflake helper, so uniqueness and ordering come
            // entirely from that generator and its WorkerId configuration.
            return await _uniqueIdHelper.CreateUniqueIdAsync();
        }
        /// <summary>
        /// 创建身份证ID：自动计算校验位
        /// </summary>
        /// <returns></returns>
        public async Task<string> CreateIdCodeAsync()
        {
            // 随机生成省份（前2位）
            string[] provinces = { "11", "12", "13", "14", "15", "21", "22", "23", "31", "32", "33", "34", "35", "36", "37", "41", "42", "43", "44", "45", "46", "50", "51", "52", "53", "54", "61", "62", "63", "64", "65" };
            // A new Random is made on every call, seeded from a fresh Guid hash, so two calls in
            // the same tick do not start from the same seed.
            Random random = new Random(Guid.NewGuid().GetHashCode()); // 用Guid初始化，增加随机性
            string province = provinces[random.Next(provinces.Length)];

            // 随机生成地级市（第3-4位）
            string city = random.Next(1, 20).ToString("00"); // 01-19

            // 随机生成区县（第5-6位）
            string county = random.Next(1, 99).ToString("00"); // 01-98

            // 前6位：地址码
            string addressCode = province + city + county;

            // 出生日期（第7-14位，年龄在18到60岁之间）
            int startYear = DateTime.Now.Year - 60;
            int endYear = DateTime.Now.Year - 18;
            // Next's upper bound is exclusive, hence the +1; if Now.Year is Y, the birth year
            // falls in Y-60 through Y-18 inclusive.
            int year = random.Next(startYear, endYear + 1);
            int month = random.Next(1, 13);
            // The day is drawn after the year and month because its upper bound depends on both;
            // February in a leap year allows 29.
            int day = random.Next(1, DateTime.DaysInMonth(year, month) + 1); // 避免日期无效（如2月30日）
            string birthDate = $"{year:D4}{month:D2}{day:D2}";

            // 顺序号（第15-17位）：3位数字（000-998）
            string sequence = random.Next(0, 999).ToString("000");

            // 前17位（加权因子计算校验位的基础）
            string first17 = addressCode + birthDate + sequence;

            // 计算校验位（第18位）
            int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
            char[] check = { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };
            int sum = 0;
            for (int i = 0; i < 17; i++)
            {
                // Every character of first17 is a digit, so subtracting '0' gives its numeric
                // value, which is multiplied by the weight at the same position.
                sum += (first17[i] - '0') * weights[i];
            }
            // The weighted sum modulo 11 indexes the 11-entry check table. For example, a sum of
            // 27 gives 27 % 11 = 5 and the check character '7', while a remainder of 2 gives 'X'.
            char checkCode = check[sum % 11];

            return first17 + checkCode;
        }

        /// <summary>
        /// 将字符串中的换行符替换为指定字符串，并对特殊字符进行HTML编码
        /// </summary>
        /// <param name="str">要处理的原始字符串</param>
        /// <param name="replaceStr">替换换行符的字符串</param>
        /// <returns>处理后的字符串</returns>
        public string ReplaceEnvironmentNewline(string str, string replaceStr)
        {
            // Encoding runs before the replacement so that replaceStr, for example a break tag, is
            // inserted unescaped while the user text is escaped: "a<b\r\nc" with "<br/>" becomes
            // "a&lt;b<br/>c". The pattern treats \r\n as one break and also matches a lone \n or
            // \r.
            return Regex.Replace(HttpUtility.HtmlEncode(str), @"\r?\n|\r", replaceStr);
        }

        /// <summary>
        /// 获取调用者成员名称的值
        /// 常用于动态获取当前方法名或属性名
        /// </summary>
        /// <param name="callerMemberName">调用者成员名称（使用CallerMemberName属性）</param>
        /// <returns>成员名称</returns>
        public string GetValue([CallerMemberName] string callerMemberName = "")
        {
            // Returns whatever the compiler filled in for the optional parameter: called without
            // an argument from inside a property Title, it yields "Title".
            return callerMemberName;
        }

        /// <summary>
        /// 获取基础本地化资源的字符串本地化器
        /// 用于获取BaseLocalizationResource的本地化字符串
        /// </summary>
        /// <returns>IStringLocalizer本地化器实例</returns>
        public IStringLocalizer BaseStringLocalizer()
        {
            // A new localizer is requested from the factory on every call; none is cached in a
            // field.
            return _stringLocalizerFactory.Create(typeof(BaseLocalizationResource));
        }
    }
}
