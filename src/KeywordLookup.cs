using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Volo.Abp.Application.Dtos;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 关键字检索对象
/// </summary>
public class KeywordLookup : PagedAndSortedResultRequestDto, IKeywordLookup
{
    private int? _pageIndex;
    private int? _pageSize;

    /// <summary>
    /// 是否表示当前调用为导出的查询
    /// </summary>
    [JsonIgnore]
    public virtual bool? IsExport { get; set; } = false;

    /// <summary>
    /// 构造函数
    /// </summary>
    public KeywordLookup()
    {
        // Starts at page 1 of 10, so SkipCount is 0 and MaxResultCount is 10 before any binding.
        SetPage(1, 10);
    }

    /// <summary>
    /// 页码
    /// </summary>
    [DisplayName("页码")]
    [DefaultValue(1)]
    public virtual int? PageIndex
    {
        get => _pageIndex;
        set
        {
            _pageIndex = value;
            // Each setter recomputes the derived values, so the order in which PageIndex and
            // PageSize are assigned does not matter.
            NormalizePaging();
        }
    }

    /// <summary>
    /// 页大小
    /// </summary>
    [DisplayName("页大小")]
    [DefaultValue(10)]
    [Range(2, int.MaxValue)]
    public virtual int? PageSize
    {
        get => _pageSize;
        set
        {
            _pageSize = value;
            NormalizePaging();
        }
    }

    /// <summary>
    /// 排序
    /// </summary>
    [DisplayName("排序")]
    [DefaultValue(null)]
    public override string Sorting { get; set; }

    /// <summary>
    /// 查询条件，多个空格分割的关键词。
    /// </summary>
    [DisplayName("查询条件")]
    [DefaultValue(null)]
    public virtual string Predicate { get; set; }

    /// <summary>
    /// 不通过json序列化传递该参数
    /// </summary>
    [JsonIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int SkipCount { get; set; }

    /// <summary>
    /// 不通过json序列化传递该参数
    /// </summary>
    [JsonIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int MaxResultCount { get; set; }

    /// <summary>
    /// standardize paging params
    /// </summary>
    public void NormalizePaging()
    {
        // A null or non-positive PageSize leaves MaxResultCount unchanged.
        if (PageSize is > 0)
        {
            MaxResultCount = PageSize.Value;
        }

        // Computed in long and capped at int.MaxValue to avoid overflow; e.g. page 3 of size 20
        // skips 40 rows. A null or non-positive PageIndex skips none.
        SkipCount = PageIndex is > 0 ?
            (int)Math.Min((long)(PageIndex.Value - 1) * Math.Max(MaxResultCount, 0), int.MaxValue)
            : 0;
    }

    /// <summary>
    /// set page index and page size
    /// </summary>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    public void SetPage(int pageIndex, int pageSize)
    {
        PageIndex = pageIndex;
        PageSize = pageSize;

        NormalizePaging();
    }

    /// <summary>
    /// return cache key. 
    /// Use it carefully, maybe in the form of:_Predicate_SkipCount_MaxResultCount_Sorting
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // IsExport is not part of the key.
        return $"_{Predicate}_{SkipCount}_{MaxResultCount}_{Sorting}";
    }
}
