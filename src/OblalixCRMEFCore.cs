/*
 * Holds website settings in WebsiteProfileModel and defines two EF Core value converters. One
 * stores nullable DateOnly values as fixed-format text; the other passes strings through static
 * encrypt and decrypt functions that the application can assign at run time.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Oblalix.Net.Core;
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Net.Http;


namespace Oblalix.Web.Foundation;


/// <summary>
/// WebSite对象配置:WebsiteHost("域名"),WebsiteDomain("https"),WebsiteFortherecord("备案号")
/// </summary>
public class WebsiteProfileModel
{
    public string WebsiteHost { get; set; }
    public string WebsiteDomain { get; set; }
    public string WebsiteFortherecord { get; set; }
}



/// <summary>
/// 解决EFCORE日期排序问题的时间类型转换实现(DateOnly日期越界问题处理,对应属性:BirthDate?,SortBirthDate)
/// </summary>
public class DateOnlyToStringConverter : ValueConverter<DateOnly?, string>
{
    /// <summary>
    /// Dates are written as zero-padded yyyy-MM-dd, so text order matches date order for four-digit
    /// years: 2001-03-05 becomes "2001-03-05" and sorts before "2001-11-20". Null is written as
    /// null, and a null or empty column reads back as null.
    /// </summary>
    public DateOnlyToStringConverter()
        : base(
            v => v.HasValue ? v.Value.ToString("yyyy-MM-dd") : null,
            v => string.IsNullOrEmpty(v) ? null : DateOnly.Parse(v)
        )
    {
    }
}


/// <summary>
/// 通用静态加密/解密 ValueConverter实体字段属性
/// 使用: builder.Property(e => e.Password).HasConversion(new EncryptionConverter());
/// 或在应用启动时设置 EncryptionConverter.EncryptFunc / DecryptFunc
/// </summary>
public class EncryptionConverter : ValueConverter<string, string>
{
    /// <summary>
    /// Static, so one assignment affects every EncryptionConverter. The conversion lambdas read
    /// this property on each call, so assigning it after a converter is created still takes effect.
    /// </summary>
    public static Func<string, string>? EncryptFunc { get; set; }
    /// <summary>
    /// Decryption counterpart, read for each value coming back from the database.
    /// </summary>
    public static Func<string, string>? DecryptFunc { get; set; }

    /// <summary>
    /// A value passes unchanged while its function is unset.
    /// </summary>
    public EncryptionConverter()
        : base(
            v => EncryptFunc == null ? v : EncryptFunc(v),
            v => DecryptFunc == null ? v : DecryptFunc(v))
    {
    }
}
