using System;
using System.Net;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 统一的远程接口调用结果封装：将"请求执行 -> 读取响应 -> 解析状态 -> 错误区分"的固定逻辑
/// 下沉到公共服务，避免各应用重复拼装 HttpClient 调用/header 认证/error body 读取等样板代码。
///
/// 设计目标：
/// - 无论成功或失败，都能拿到 HTTP 状态码与响应体（Body），便于上游按需解析或透传；
/// - 区分"有 HTTP 响应（4xx/5xx 等业务/协议错误）"、"超时"、"被取消"、"网络/连接异常"等场景；
/// - 不抛异常、不依赖 ABP 异常类型，保持与具体业务 DTO 解耦；调用方可按 <see cref="StatusCode"/> 或
///   <see cref="ErrorCode"/> 自行决定如何转换（抛 <see cref="System.Exception"/> 新文案、返回 false、写日志等）。
/// </summary>
public class ApiCallResult
{
    /// <summary>是否成功（2xx 且未发生异常）。</summary>
    public bool IsSuccess { get; init; }

    /// <summary>HTTP 状态码；未拿到响应（如连接失败/超时）时为 0。</summary>
    public int StatusCode { get; init; }

    /// <summary>响应正文的原始文本，可用于上游按本应用需要解析（如 ABP RemoteServiceResponse 包装）或透传 ProblemDetails。</summary>
    public string? Body { get; init; }

    /// <summary>错误码（如 <c>http</c>、<c>timeout</c>、<c>cancelled</c>）；成功时为 null。</summary>
    public string? ErrorCode { get; init; }

    /// <summary>错误说明，便于调用方直接转换为友好文案或日志；成功时为 null。</summary>
    public string? Message { get; init; }

    /// <summary>耗时（毫秒），便于调用方记录慢请求。</summary>
    public long ElapsedMs { get; init; }

    /// <summary>请求方法，便于日志定位。</summary>
    public string? Method { get; init; }

    /// <summary>请求地址。</summary>
    public string? Url { get; init; }

    /// <summary>底层异常（网络类失败时保留，便于需要内部日志时使用）；不应将其消息直接返回给用户。</summary>
    public Exception? Exception { get; init; }

    /// <summary>是否拿到了 HTTP 响应：业务/协议错误（422/404/4xx/5xx）属于此类，可取 Body 进一步解析。</summary>
    public bool HasHttpResponse => StatusCode > 0;

    /// <summary>是否为超时（错误码为 timeout）。</summary>
    public bool IsTimeout => string.Equals(ErrorCode, ApiCallErrorCodes.Timeout, StringComparison.OrdinalIgnoreCase);

    /// <summary>是否为取消（错误码为 cancelled）。</summary>
    public bool IsCancelled => string.Equals(ErrorCode, ApiCallErrorCodes.Cancelled, StringComparison.OrdinalIgnoreCase);

    /// <summary>构造一个成功结果。</summary>
    public static ApiCallResult Ok(string? method, string? url, int statusCode, string? body, long elapsedMs) => new()
    {
        IsSuccess = true,
        StatusCode = statusCode,
        Body = body,
        ElapsedMs = elapsedMs,
        Method = method,
        Url = url
    };

    /// <summary>构造一个 HTTP 失败结果（已拿到响应，message 通常为后端 ProblemDetails/文本）。</summary>
    public static ApiCallResult HttpError(string? method, string? url, int statusCode, string? body, long elapsedMs, string? message = null) => new()
    {
        IsSuccess = false,
        StatusCode = statusCode,
        Body = body,
        ErrorCode = ApiCallErrorCodes.Http,
        Message = string.IsNullOrWhiteSpace(message) ? $"下游返回 HTTP {statusCode}{DescribeStatus(statusCode)}" : message,
        ElapsedMs = elapsedMs,
        Method = method,
        Url = url
    };

    /// <summary>构造一个非 HTTP 失败结果（连接/超时/取消等，无 HTTP 响应）。</summary>
    public static ApiCallResult Failure(string? method, string? url, string errorCode, string? message, long elapsedMs, Exception? exception = null) => new()
    {
        IsSuccess = false,
        StatusCode = 0,
        ErrorCode = errorCode,
        Message = message,
        ElapsedMs = elapsedMs,
        Method = method,
        Url = url,
        Exception = exception
    };

    private static string DescribeStatus(int statusCode)
    {
        // Casting any int to HttpStatusCode is allowed; Enum.IsDefined decides whether a name is
        // shown.
        var code = (HttpStatusCode)statusCode;
        // 404 gives " NotFound", so the default message reads "下游返回 HTTP 404 NotFound". An
        // undefined code such as 499 gives "", leaving "下游返回 HTTP 499". The leading space
        // separates the name from the number.
        return Enum.IsDefined(typeof(HttpStatusCode), code) ? $" {code}" : string.Empty;
    }

    /// <summary>
    /// Meant for log lines. Body and Exception are never included, so the line stays short whatever
    /// the response size.
    /// </summary>
    public override string ToString()
    {
        return IsSuccess
            ? $"{Method} {Url} -> {StatusCode} ({ElapsedMs}ms)"
            : $"{Method} {Url} -> 失败[{ErrorCode}] {Message} ({ElapsedMs}ms)";
    }
}
