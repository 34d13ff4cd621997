using Volo.Abp;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 统一将 <see cref="ApiCallResult"/> 转换为异常的扩展方法。
/// 这样调用方可以直接选择业务转换方式，而不必记住
/// HttpStatusCode、错误文案与业务文案之间的区别。
/// </summary>
public static class ApiCallResultExtensions
{
    /// <summary>
    /// 把失败的 <see cref="ApiCallResult"/> 转换为业务异常；成功时原样返回，便于链式调用。
    /// <para>适合用户发起的"增 / 删 / 改"操作：调用站点只管把 4xx/5xx/超时 转成友好异常，
    /// 不再需要 <c>var ok = result.IsSuccess; if (!ok) throw ...</c> 的冗余包装。</para>
    /// <para>抛出的业务异常类型固定为 <see cref="UserFriendlyException"/>，会被前端显示为业务提示，而不是转成 500。</para>
    /// </summary>
    /// <param name="result">远程调用返回的统一结果。</param>
    /// <param name="actionName">业务动作描述（如"同步厂家"），用于拼装异常文案；为空时使用"调用接口"。</param>
    /// <param name="errorCode">可选的业务错误码，用于前端按 ERR:xxx 识别或本地化。</param>
    /// <returns>失败时抛出异常；成功时返回原 <paramref name="result"/>。</returns>
    public static ApiCallResult EnsureOk(this ApiCallResult result, string? actionName = null, string? errorCode = null)
    {
        ArgumentNullException.ThrowIfNull(result);
        if (result.IsSuccess)
        {
            return result;
        }

        var action = string.IsNullOrWhiteSpace(actionName) ? "调用接口" : actionName;
        var body = result.Body;
        // ProblemDetails 等响应体过长时截短，避免异常消息过大
        if (!string.IsNullOrWhiteSpace(body) && body.Length > 500)
        {
            // Keeps only the first 500 characters; a 2,000-character body is cut to 500.
            body = body[..500];
        }

        var message = new System.Text.StringBuilder();
        // Falls back to ErrorCode when Message is null; if both are null, nothing follows "失败：".
        // Example: "同步厂家失败：下游返回 HTTP 404 NotFound（HTTP 404） 响应：…".
        message.Append(action).Append("失败：").Append(result.Message ?? result.ErrorCode);
        if (result.HasHttpResponse)
        {
            message.Append("（HTTP ").Append(result.StatusCode).Append('）');
        }
        if (!string.IsNullOrWhiteSpace(body))
        {
            message.Append(" 响应：").Append(body);
        }

        // errorCode may be null; it is passed through unchanged as the exception code.
        throw new UserFriendlyException(message.ToString(), errorCode);
    }

}
