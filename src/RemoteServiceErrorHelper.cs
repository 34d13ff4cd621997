/*
 * Classifies failures from remote calls by walking the whole exception chain, including every
 * branch of an AggregateException, and turns them into user-facing text. GetFriendlyMessage
 * applies a fixed priority. It returns service-unavailable text first, then timeout text, then a
 * server-sent error message found on any AbpRemoteCallException in the chain. Next comes the
 * top-level exception's own message if it is user-friendly or a business exception, and finally
 * the fallback.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Polly.Timeout;
using Volo.Abp;
using Volo.Abp.Http.Client;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 远程服务调用异常的友好化工具：把"后端/企业微信等下游服务不可用、请求超时"等
/// 底层异常转换为面向最终用户的友好提示，而不是把原始网络异常（500）抛给页面。
///
/// 判断"服务不可用"时不能只看顶层异常：通过本公共服务调用时，下游返回 502/503/504
/// 通常会被 ABP（<see cref="AbpRemoteCallException"/>）包装或直接抛出，并非
/// <see cref="HttpRequestException"/>。因此对异常链上的每一层都做识别，并在未识别时
/// 递归检查 InnerException（可达 6 层），保证下游不可用/超时都能被统一转换。
/// </summary>
public static class RemoteServiceErrorHelper
{
    /// <summary>
    /// 后端服务不可用（502/503/504）的统一友好提示。
    /// </summary>
    public const string ServiceUnavailableMessage = "后端服务暂时不可用（可能正在重启或维护），请稍后重试。";

    /// <summary>
    /// 请求超时的统一友好提示。
    /// </summary>
    public const string TimeoutMessage = "请求超时，服务响应较慢，请稍后重试。";

    /// <summary>
    /// 判断异常是否表示后端服务不可用（无法访问 / 502/503/504）。
    /// 识别两类信号：HttpRequestException(无状态码或 502/503/504)、AbpRemoteCallException(502/503/504)。
    /// </summary>
    /// <param name="exception">捕获到的异常</param>
    public static bool IsServiceUnavailable(Exception exception)
    {
        return Flatten(exception).Any(IsUnavailableSingle);
    }

    /// <summary>
    /// 判断异常是否表示请求超时（Polly 超时 / 调用超时或取消）。
    /// </summary>
    public static bool IsTimeout(Exception exception)
    {
        // OperationCanceledException already covers its subclass TaskCanceledException, so any
        // cancellation anywhere in the chain, even one requested by the caller, is reported as a
        // timeout.
        return Flatten(exception).Any(x => x is TimeoutRejectedException
                                        || x is TaskCanceledException
                                        || x is OperationCanceledException);
    }

    /// <summary>
    /// 将异常转换为面向用户的友好提示。
    /// 优先返回后端下发的业务/用户友好消息（如 BusinessException 文本），
    /// 否则按"超时 / 服务不可用 / 兜底文案"三档返回。
    /// </summary>
    /// <param name="exception">捕获到的异常</param>
    /// <param name="fallback">兜底文案（可选）</param>
    public static string GetFriendlyMessage(Exception exception, string? fallback = null)
    {
        if (exception == null)
        {
            return string.IsNullOrWhiteSpace(fallback) ? "操作失败，请稍后重试。" : fallback!;
        }

        // Unavailability is tested before timeout, so a chain holding both a 503 and a
        // cancellation reports the unavailable message.
        if (IsServiceUnavailable(exception))
        {
            return ServiceUnavailableMessage;
        }
        if (IsTimeout(exception))
        {
            return TimeoutMessage;
        }

        // 优先使用后端下发的明确业务/用户友好消息（如 ResultDto 未封装时抛出的 BusinessException）。
        // 注意：必须先区分 AbpRemoteCallException（远程调用包装异常）与后端真实业务异常——
        // 当下游是 ABP 服务时，远程调用 4xx/5xx 会被包成 AbpRemoteCallException，其 Message
        // 只是技术类文本，若直接展示会失去业务语义。因此这里优先抽取远程异常体内服务端下发的 Error 详情。
        foreach (var ex in Flatten(exception))
        {
            if (ex is AbpRemoteCallException remote)
            {
                if (!string.IsNullOrWhiteSpace(remote.Error?.Message))
                {
                    return remote.Error!.Message!.Trim();
                }
            }
        }
        // Only the top-level exception is checked here, unlike the chain walk above, so a
        // user-friendly exception nested as an InnerException does not supply the text.
        if (exception is IUserFriendlyException && !string.IsNullOrWhiteSpace(exception.Message))
        {
            return exception.Message;
        }
        if (exception is BusinessException biz && !string.IsNullOrWhiteSpace(biz.Message))
        {
            return biz.Message;
        }

        return string.IsNullOrWhiteSpace(fallback) ? "操作失败，请稍后重试。" : fallback!;
    }

    /// <summary>
    /// 展开异常链：逐层读取 InnerException 与 AggregateException.InnerExceptions，可达 6 层。
    /// </summary>
    private static System.Collections.Generic.IEnumerable<Exception> Flatten(Exception exception)
    {
        // The limit counts only InnerException steps at one level; each AggregateException member
        // is flattened by a recursive call with its own fresh budget of six.
        const int maxDepth = 6;
        var depth = 0;
        var current = exception;
        while (current != null && depth < maxDepth)
        {
            yield return current;

            // The aggregate itself is yielded first, then every member's chain, and only then does
            // the walk continue down the aggregate's own InnerException.
            if (current is AggregateException aggregate)
            {
                var innerList = aggregate.InnerExceptions;
                if (innerList != null && innerList.Count > 0)
                {
                    foreach (var item in aggregate.InnerExceptions)
                    {
                        foreach (var nested in Flatten(item))
                        {
                            yield return nested;
                        }
                    }
                }
            }

            current = current.InnerException;
            depth++;
        }
    }

    private static bool IsUnavailableSingle(Exception exception)
    {
        // An HttpRequestException without a status code counts as unavailable, as does one
        // carrying 502, 503 or 504; any other status, such as 404, does not.
        if (exception is HttpRequestException httpEx)
        {
            // 无状态码通常表示连接被拒绝（服务未启动），按不可用处理。
            return !httpEx.StatusCode.HasValue || IsUnavailableStatus(httpEx.StatusCode.Value);
        }
        if (exception is AbpRemoteCallException abpEx)
        {
            // The int status is cast to HttpStatusCode only for comparison, so 0 or an unlisted
            // number simply compares false.
            return IsUnavailableStatus((HttpStatusCode)abpEx.HttpStatusCode);
        }
        return false;
    }

    /// <summary>
    /// 判断 HTTP 状态码是否表示后端服务不可用（502/503/504）。
    /// </summary>
    private static bool IsUnavailableStatus(HttpStatusCode statusCode)
    {
        return statusCode == HttpStatusCode.BadGateway
            || statusCode == HttpStatusCode.ServiceUnavailable
            || statusCode == HttpStatusCode.GatewayTimeout;
    }
}
