/*
 * Carries a paged, sorted lookup request with keyword, predicate and AND-filter criteria, and
 * renders its query fields as a single underscore-joined string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 关键字查询Dto
/// </summary>
public class KeywordLookupInput :PagedAndSortedResultRequestDto, IKeywordLookupInput
{
    /// <summary>
    /// Matches the DefaultValue attributes: skip nothing and return 10 records per page.
    /// </summary>
    public KeywordLookupInput()
    {
        SkipCount = 0;
        MaxResultCount = 10;
    }
    /// <summary>
    /// Values are stored as given; the Range attribute on MaxResultCount takes effect only where
    /// data-annotation validation runs.
    /// </summary>
    public KeywordLookupInput(int skipCount,int maxResultCount)
    {
        SkipCount = skipCount;
        MaxResultCount = maxResultCount;
    }
    
    /// <summary>
    /// and过滤器
    /// </summary>
    [DisplayName("And过滤器")]
    [DefaultValue(null)]
    public virtual Dictionary<string,object> AndFilter   { get; set; }
    /// <summary>
    /// 关键字过滤器
    /// </summary>
    [DisplayName("关键字过滤器")]
    [DefaultValue(null)]
    public virtual string Filter { get; set; }
    /// <summary>
    /// 查询条件
    /// </summary>
    [DisplayName("查询条件")]
    [DefaultValue(null)]
    public virtual string Predicate { get; set; }
    /// <summary>
    /// 排序
    /// </summary>
    [DisplayName("排序")]
    [DefaultValue(null)]
    public override string Sorting { get;set; }
    /// <summary>
    /// 跳过记录条数
    /// </summary>
    [DefaultValue(0)]
    [DisplayName("跳过数量")]
    public override int SkipCount { get; set; }

    /// <summary>
    /// 单页记录数
    /// </summary>
    [DisplayName("单页结果数量")]
    [DefaultValue(10)]
    [Range(2,int.MaxValue)]
    public override int MaxResultCount { get; set; }

    public override string ToString()
    {
        // Null parts render empty and AndFilter is left out, so Filter "ab", skip 0, page size 10
        // gives "__ab_0_10_".
        return $"_{Predicate}_{Filter}_{SkipCount}_{MaxResultCount}_{Sorting}";
    }
}
