using System;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using Polly.Timeout;
using Microsoft.Extensions.Logging;
using Volo.Abp;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// HTTP 请求异常帮助类，用于将常见网络请求异常统一包装为业务级异常。
    /// </summary>
    public static class HttpRequestExceptionHelper
    {
        /// <summary>
        /// 根据异常类型生成更具业务含义的 UserFriendlyException。
        /// </summary>
        /// <param name="exception">原始异常。</param>
        /// <param name="url">请求 URL，用于生成更明确的提示。</param>
        /// <returns>包装后的业务异常。</returns>
        public static Exception Wrap(Exception exception, string? url = null)
        {
            // Order matters: TimeoutRejectedException must be tested before the broader cases, and
            // the status-specific HttpRequestException arms must come before the generic one.
            return exception switch
            {
                TimeoutRejectedException => new UserFriendlyException("服务请求超时：目标服务响应超时，请稍后重试！" + url, null, null, null, LogLevel.Warning),
                TaskCanceledException => new UserFriendlyException("服务请求已取消或超时，请稍后重试！", null, null, null, LogLevel.Warning),
                HttpRequestException httpEx when httpEx.StatusCode == HttpStatusCode.Conflict => new UserFriendlyException("请求冲突(409)：资源已存在或状态已变化，请刷新后重试。", null, null, null, LogLevel.Warning),
                HttpRequestException httpEx when httpEx.StatusCode == HttpStatusCode.Unauthorized => new UserFriendlyException("请求在线服务未授权(401)：认证失败或令牌已过期。", null, null, null, LogLevel.Warning),
                HttpRequestException httpEx => new UserFriendlyException("网络请求失败：" + httpEx.Message, null, null, null, LogLevel.Warning),
                _ => new UserFriendlyException("服务请求失败：" + exception.Message, null, null, null, LogLevel.Warning)
            };
        }
    }
}
