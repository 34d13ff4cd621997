namespace Oblalix.Web.Foundation;

/// <summary>
/// 关键词查询接口类
/// </summary>
public interface IKeywordLookup
{
    /// <summary>
    /// 过滤条件合并后的查询字符串
    /// </summary>
    string? Predicate
    {
        get;
        set;
    }
}
