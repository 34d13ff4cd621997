namespace Oblalix.Web.Foundation;

/// <summary>
/// 统一 Api 调用错误码。
/// </summary>
public static class ApiCallErrorCodes
{
    /// <summary>HTTP 非 2xx 响应</summary>
    public const string Http = "http";

    /// <summary>网络层异常（DNS/连接被拒/SSL 握手）</summary>
    public const string Network = "network";

    /// <summary>超时</summary>
    public const string Timeout = "timeout";

    /// <summary>调用方主动取消</summary>
    public const string Cancelled = "cancelled";

    /// <summary>未区分类型的其他异常</summary>
    public const string Unexpected = "unexpected";
}
