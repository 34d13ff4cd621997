namespace Oblalix.Web.Foundation.Resilience;

/// <summary>
/// 重试作用域。
/// Safe=仅只读 GET，Idempotent=另含调用方声明幂等的 POST，All=含非幂等写（高危）。
/// </summary>
public enum RetryScope
{
    Safe,
    Idempotent,
    /// <summary>
    /// A retried non-idempotent write can reach the downstream twice and apply its side effect
    /// twice.
    /// </summary>
    All
}
