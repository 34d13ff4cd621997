namespace Oblalix.Web.Foundation;

/// <summary>
/// 校验失败策略。
/// </summary>
public enum ValidationFailurePolicy
{
    /// <summary>全部中止。</summary>
    AbortAll,

    /// <summary>跳过无效行。</summary>
    SkipInvalidRows,
}
