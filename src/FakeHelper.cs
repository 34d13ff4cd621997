/*
 * Produces random placeholder text, numbers and dates from small fixed word lists and the
 * process-wide Random.Shared. Every generator first checks the bound FakeHelperOptions.IsEmpty.
 * When it is true, the generator returns an empty string, or null for the nullable date and number
 * results, so one setting blanks all fake values. The options are read once when the singleton is
 * built.
 */
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 随机假值生成器
    /// </summary>
    /// <see href="https://fakerjs.dev/"/>
    public interface IFakeHelper
    {
        /// <summary>
        /// 用户帐号
        /// </summary>
        string UserName();

        /// <summary>
        /// 邮箱帐号
        /// </summary>
        string Email();

        /// <summary>
        /// 生成随机密码
        /// </summary>
        string Password();

        /// <summary>
        /// 随机生成中文姓名
        /// </summary>
        string FullName();
        /// <summary>
        /// 随机生成手机号
        /// </summary>
        string PhoneNumber();

        /// <summary>
        /// 随机生成近期日期
        /// </summary>
        DateTime? DateRecent();
        /// <summary>
        /// 随机生成英文单词
        /// </summary>
        string WordEN();

        /// <summary>
        /// 随机生成中文单词
        /// </summary>
        string WordCN();

        /// <summary>
        /// 生成随机数字
        /// </summary>
        /// <param name="min">最小值(可选)</param>
        /// <param name="max">最大值(可选)</param>
        int? Number(int min = 101, int max = 8001);

        /// <summary>
        /// 生成随机英文句子
        /// </summary>
        string Sentence();
    }
    /// <summary>
    /// 随机假值生成器
    /// </summary>
    /// <see href="https://fakerjs.dev/"/>
    public class FakeHelper : IFakeHelper,ISingletonDependency
    {
        /// <summary>
        /// 全局共享的线程安全随机数实例，在整个应用程序生命周期中重复使用，避免每次生成随机数时都创建新的Random实例。
        /// </summary>
        private static readonly Random Random = Random.Shared;

        private readonly FakeHelperOptions _options;

        public FakeHelper(IOptions<FakeHelperOptions> options)
        {
            // Value is read a single time; because the helper is a singleton, this snapshot is
            // kept for the application's lifetime.
            _options = options.Value;
        }

        /// <summary>
        /// 用户帐号
        /// </summary>
        public string UserName()
        {
            if (_options.IsEmpty)
            {
                return string.Empty;
            }
            // Account names are drawn from the same 12-word English list as WordEN, so at most 12
            // distinct names can come out.
            return Pick(EnWords);
        }

        /// <summary>
        /// 邮箱帐号
        /// </summary>
        public string Email()
        {
            if (_options.IsEmpty)
            {
                return string.Empty;
            }
            // Next's upper bound is exclusive, so the middle part is a four-digit number from 1000
            // to 9999, and only 9000 distinct addresses can result.
            return $"168{Random.Next(1000, 10000)}1985@139.com";
        }

        /// <summary>
        /// 生成随机密码
        /// </summary>
        public string Password()
        {
            if (_options.IsEmpty)
            {
                return string.Empty;
            }
            // The shape is a word, six digits, '@', then four digits, so every password mixes
            // letters, digits and a symbol.
            return $"{Pick(EnWords)}{Random.Next(100000, 1000000)}@{Random.Next(1000, 10000)}";
        }

        /// <summary>
        /// 随机生成中文姓名
        /// </summary>
        public string FullName()
        {
            if (_options.IsEmpty)
            {
                return string.Empty;
            }
            // Surname first, then a one-character given name, giving 10 × 10 = 100 possible names.
            return Pick(CnLastNames) + Pick(CnFirstNames);
        }

        private static readonly string[] EnWords =
        {
            "alpha", "bravo", "charlie", "delta", "echo", "foxtrot",
            "golf", "hotel", "india", "juliet", "kilo", "lima"
        };
        private static readonly string[] CnLastNames =
        {
            "张", "王", "李", "赵", "刘", "陈", "杨", "黄", "周", "吴"
        };
        private static readonly string[] CnFirstNames =
        {
            "伟", "芳", "娜", "敏", "静", "强", "磊", "军", "洋", "勇"
        };

        /// <summary>
        /// Random.Next(n) returns 0 to n-1, so every index is valid for a non-empty array.
        /// Random.Shared allows concurrent calls on this singleton.
        /// </summary>
        private static string Pick(string[] source) => source[Random.Next(source.Length)];
        /// <summary>
        /// 随机生成手机号
        /// </summary>
        public string PhoneNumber()
        {
            if (_options.IsEmpty)
            {
                return string.Empty;
            }
            // Eight random digits in 10000000..99999999 follow the three-digit prefix, giving an
            // 11-character number.
            return $"185{Random.Next(10000000, 100000000)}";
        }

        /// <summary>
        /// 随机生成近期日期
        /// </summary>
        public DateTime? DateRecent()
        {
            if (_options.IsEmpty)
            {
                return null;
            }
            DateTime now = DateTime.Now;
            // Goes back 0 to 29 whole days and then 0 to 1439 minutes from local now, so the
            // result always lies within the past 30 days and never in the future.
            return now.AddDays(-Random.Next(0, 30)).AddMinutes(-Random.Next(0, 1440));
        }
        /// <summary>
        /// 随机生成英文单词
        /// </summary>
        public string WordEN()
        {
            if (_options.IsEmpty)
            {
                return string.Empty;
            }
            return Pick(EnWords);
        }

        /// <summary>
        /// 随机生成中文单词
        /// </summary>
        public string WordCN()
        {
            if (_options.IsEmpty)
            {
                return string.Empty;
            }
            // The order is the reverse of FullName: a given-name character followed by a surname
            // character.
            return Pick(CnFirstNames) + Pick(CnLastNames);
        }

        /// <summary>
        /// 生成随机数字
        /// </summary>
        /// <param name="min">最小值(可选)</param>
        /// <param name="max">最大值(可选)</param>
        public int? Number(int min = 101, int max = 8001)
        {
            if (_options.IsEmpty)
            {
                return null;
            }
            // max is exclusive. When it is not above min, it is raised to min + 1 so that Next can
            // only return min; for example, Number(50, 20) returns 50.
            if (max <= min)
            {
                max = min + 1;
            }
            return Random.Next(min, max);
        }

        /// <summary>
        /// 生成随机英文句子
        /// </summary>
        public string Sentence()
        {
            if (_options.IsEmpty)
            {
                return string.Empty;
            }
            // 生成 5 到 10 个单词组成的句子
            return string.Join(" ", Enumerable.Range(0, Random.Next(5, 11)).Select(_ => Pick(EnWords)));
        }
    }

    /// <summary>
    /// 假值生成配置项
    /// </summary>
    /// <see href="https://fakerjs.dev/"/>
    public class FakeHelperOptions
    {
        /// <summary>
        /// 是否为空
        /// </summary>
        public bool IsEmpty { get; set; }
        /// <summary>
        /// 本地化
        /// </summary>
        /// <remarks>
        /// 1、https://learn.microsoft.com/zh-cn/aspnet/core/globalization/timezones?view=aspnetcore-8.0
        /// 3、Windows 时区转 IANA 时区列表：https://learn.microsoft.com/zh-cn/windows-server/ra-resources/windows-time-zones?source=recommendations
        /// </remarks>
        public string Culture { get; set; } = "en";
    }
}
