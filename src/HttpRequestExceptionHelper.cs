/*
 * Maps an exception from an outbound call to a UserFriendlyException and returns it for the caller
 * to throw. It tests the Polly timeout first, then task cancellation, then HttpRequestException
 * with an optional status code. Anything else is wrapped with its own message.
 */
using Polly.Timeout;
using System.Net;
using System.Net.Http;
using Volo.Abp;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// HTTP请求异常处理助手类
    /// 统一处理服务调用链路上的各种异常并转换为用户友好的异常类型
    /// </summary>
    public static class HttpRequestExceptionHelper
    {
        /// <summary>
        /// 统一处理服务调用链路上的异常并转换为用户友好的 <see cref="UserFriendlyException"/>。
        /// 覆盖三类常见场景（将下游 HTTP 错误映射为带中文说明的用户友好异常，避免向调用方抛出原始 500）：
        /// 1）Polly 超时：<see cref="TimeoutRejectedException"/>
        /// 2）请求被取消/超时：<see cref="TaskCanceledException"/>
        /// 3）下游 HTTP 错误：<see cref="HttpRequestException"/> 携带的 HttpStatusCode（典型为 409 Conflict）
        /// </summary>
        /// <param name="exception">原始异常</param>
        /// <param name="url">请求URL（超时场景可选）</param>
        public static Exception Wrap(Exception exception, string? url = null)
        {
            if (exception is TimeoutRejectedException)
            {
                // The URL, when given, is appended directly after the text with no separator; a
                // null url adds nothing.
                return new UserFriendlyException("服务请求超时：目标服务响应超时，请稍后重试！" + url);
            }
            else if (exception is TaskCanceledException)
            {
                // TaskCanceledException arises both from caller cancellation and from HttpClient
                // timeouts, so the text names both.
                return new UserFriendlyException("服务请求已取消或超时，请稍后重试！");
            }
            else if (exception is HttpRequestException httpEx)
            {
                // 尝试读取下游返回的 HTTP 状态码（例如 409 Conflict），映射为中文提示
                if (httpEx.StatusCode.HasValue)
                {
                    switch (httpEx.StatusCode.Value)
                    {
                        case HttpStatusCode.Conflict:
                            return new UserFriendlyException("请求冲突(409)：资源已存在或状态已变化，请刷新后重试。");
                        case HttpStatusCode.Unauthorized:
                            return new UserFriendlyException("请求在线服务未授权(401)：认证失败或令牌已过期。");
                        default:
                            // Any other status falls back to the same text as a missing status
                            // code, showing HttpRequestException.Message.
                            return new UserFriendlyException($"网络请求失败：{httpEx.Message}");
                    }
                }
                return new UserFriendlyException($"网络请求失败：{httpEx.Message}");
            }

            // 其它未知异常：仍以用户友好异常包装，避免泄露底层堆栈，交由上层全局异常处理器处理。
            return new UserFriendlyException("服务请求失败：" + exception.Message);
        }
    }
}
