/*
 * Checks how RemoteServiceErrorHelper classifies exceptions. GetFriendlyMessage picks, in order,
 * the service-unavailable text, the timeout text, a trimmed remote error message, the outermost
 * friendly exception's message, then the caller's fallback or a default text. IsServiceUnavailable
 * and IsTimeout search the exception, its inner chain and the members of an AggregateException.
 */
using System.Net;
using Polly.Timeout;
using Volo.Abp;
using Volo.Abp.Http;
using Volo.Abp.Http.Client;

namespace Oblalix.Web.Foundation.Tests;

public class RemoteServiceErrorHelperTests
{
    /// <summary>
    /// Builds a remote call exception with the given message, HTTP status and optional inner
    /// exception.
    /// </summary>
    private static AbpRemoteCallException Remote(string message, int status = 400, Exception inner = null) =>
        new(new RemoteServiceErrorInfo(message), inner) { HttpStatusCode = status };

    [Fact]
    public void Remote_failures_get_friendly_messages()
    {
        Assert.Equal(RemoteServiceErrorHelper.ServiceUnavailableMessage,
            RemoteServiceErrorHelper.GetFriendlyMessage(new HttpRequestException("refused")));
        Assert.Equal(RemoteServiceErrorHelper.TimeoutMessage,
            RemoteServiceErrorHelper.GetFriendlyMessage(new TimeoutRejectedException()));
        // The remote message is trimmed before use.
        Assert.Equal("名称已存在", RemoteServiceErrorHelper.GetFriendlyMessage(Remote(" 名称已存在 ")));
        // An unrecognised exception yields the caller's fallback.
        Assert.Equal("保存失败", RemoteServiceErrorHelper.GetFriendlyMessage(new InvalidOperationException("x"), "保存失败"));
    }

    [Fact]
    public void Friendly_message_order_is_unavailable_timeout_remote_error_outer_friendly_then_fallback()
    {
        static string Friendly(Exception ex, string fallback = null) => RemoteServiceErrorHelper.GetFriendlyMessage(ex, fallback);

        var unavailableAndCancelled = new AggregateException(new TaskCanceledException(), Remote("busy", 503));
        // The aggregate holds both a cancellation and a 503, and unavailability wins over timeout.
        Assert.Equal(RemoteServiceErrorHelper.ServiceUnavailableMessage, Friendly(unavailableAndCancelled));
        Assert.Equal(RemoteServiceErrorHelper.TimeoutMessage,
            Friendly(new UserFriendlyException("友好", innerException: new OperationCanceledException())));
        Assert.Equal("内层业务错误", Friendly(new UserFriendlyException("外层", innerException: Remote("内层业务错误"))));
        // A blank remote message is skipped, so the outer friendly message is used.
        Assert.Equal("外层", Friendly(new UserFriendlyException("外层", innerException: Remote(" "))));
        Assert.Equal("业务规则", Friendly(new BusinessException(message: "业务规则")));
        // Only an outermost friendly exception counts, so a friendly inner one falls through to
        // the fallback.
        Assert.Equal("兜底", Friendly(new Exception("x", new UserFriendlyException("内层")), "兜底"));
        // A blank fallback is replaced by the default text.
        Assert.Equal("操作失败，请稍后重试。", Friendly(null, " "));
        Assert.Equal("操作失败，请稍后重试。", Friendly(new Exception("x")));
    }

    [Fact]
    public void Service_unavailable_is_no_response_or_502_503_504_at_any_layer_within_six()
    {
        static bool Unavailable(Exception ex) => RemoteServiceErrorHelper.IsServiceUnavailable(ex);
        static HttpRequestException Http(HttpStatusCode? status) => new("x", null, status);

        // An HttpRequestException without a status means no response arrived.
        Assert.True(Unavailable(Http(null)));
        Assert.True(Unavailable(Http(HttpStatusCode.BadGateway)));
        Assert.True(Unavailable(Http(HttpStatusCode.ServiceUnavailable)));
        Assert.True(Unavailable(Http(HttpStatusCode.GatewayTimeout)));
        Assert.False(Unavailable(Http(HttpStatusCode.NotFound)));
        Assert.True(Unavailable(Remote("x", 504)));
        Assert.False(Unavailable(Remote("x", 404)));
        // Status 0 on a remote call exception doesn't count as unavailable.
        Assert.False(Unavailable(Remote("x", 0)));
        // Inner exceptions of aggregate members are searched too.
        Assert.True(Unavailable(new AggregateException(new Exception("a"), new Exception("b", Http(null)))));

        Exception chain = Http(HttpStatusCode.BadGateway);
        for (var i = 0; i < 5; i++)
        {
            chain = new Exception("wrap", chain);
        }
        // The original plus five wrappers makes six layers, which is still found; a seventh layer
        // puts it out of reach.
        Assert.True(Unavailable(chain));
        Assert.False(Unavailable(new Exception("seventh layer", chain)));

        Assert.True(RemoteServiceErrorHelper.IsTimeout(new Exception("x", new TaskCanceledException())));
        // A no-response HTTP error is unavailable but not a timeout.
        Assert.False(RemoteServiceErrorHelper.IsTimeout(Http(null)));
    }
}
