/*
 * Tests IHttpClientService against a real Kestrel server started in-process on a free loopback
 * port, and against a factory whose handler always throws. The string calls (SendGetAsync,
 * SendPostAsync) return the body and turn failures into UserFriendlyException through
 * HttpRequestExceptionHelper.Wrap. The result calls instead return an ApiCallResult recording
 * status, body, error code and exception, and throw only when EnsureOk is called. The last two
 * tests call Wrap and ApiCallResult directly to pin down their messages.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Polly.Timeout;
using Volo.Abp;

namespace Oblalix.Web.Foundation.Tests;

public class HttpClientServiceTests
{
    /// <summary>
    /// Port 0 lets the OS pick a free port. server.Urls holds the real address only after
    /// StartAsync, so callers read it afterwards.
    /// </summary>
    private static async Task<WebApplication> StartDownstreamAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        // Clearing the providers keeps the server from writing log output during tests.
        builder.Logging.ClearProviders();
        var app = builder.Build();
        // Echoes the raw query string including its ?, so the test sees exactly how the service
        // joined it.
        app.MapGet("/text", (HttpRequest r) => "hello" + r.QueryString);
        app.MapGet("/empty", () => Results.Ok());
        // Map accepts any method, so both GET and POST reach this endpoint; the body is err plus
        // the code, for example err404.
        app.Map("/status/{code:int}", (int code) => Results.Text("err" + code, statusCode: code));
        // The delay honours the request token, so the handler ends when the client gives up
        // instead of running for 10 seconds.
        app.MapGet("/slow", async (CancellationToken ct) => { await Task.Delay(10_000, ct); return "late"; });
        // Returns the body, the X-Test header and the content type joined by |, so one assertion
        // checks all three.
        app.MapPost("/echo", async (HttpRequest r) =>
            $"{await new StreamReader(r.Body).ReadToEndAsync()}|{r.Headers["X-Test"]}|{r.ContentType}");
        await app.StartAsync();
        return app;
    }

    /// <summary>
    /// An IHttpClientFactory whose every send fails with the given exception, without using the
    /// network.
    /// </summary>
    private sealed class ThrowingFactory(Exception exception) : IHttpClientFactory, IDisposable
    {
        private sealed class Handler(Exception exception) : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
                Task.FromException<HttpResponseMessage>(exception);
        }

        private readonly Handler _handler = new(exception);

        /// <summary>
        /// false stops each client from disposing the shared handler; the factory disposes it once.
        /// </summary>
        public HttpClient CreateClient(string name) => new(_handler, false);

        public void Dispose() => _handler.Dispose();
    }

    [Fact]
    public async Task Get_and_post_return_text_and_failures_become_user_friendly()
    {
        using var app = TestApp.Create();
        await using var server = await StartDownstreamAsync();
        var url = server.Urls.First();
        var http = app.Get<IHttpClientService>();

        // A query gets exactly one ?, whether or not it was given with a leading one.
        Assert.Equal("hello?a=1", await http.SendGetAsync(url + "/text", "a=1"));
        Assert.Equal("hello?b=2", await http.SendGetAsync(url + "/text", "?b=2"));
        // An empty body does not come back as empty text: the service returns the URL with -
        // appended.
        Assert.Equal(url + "/empty-", await http.SendGetAsync(url + "/empty"));
        // The content type is trimmed and given a utf-8 charset, and the header dictionary reaches
        // the request.
        Assert.Equal("ping|v|text/plain; charset=utf-8",
            await http.SendPostAsync(url + "/echo", "ping", " text/plain ", new Dictionary<string, string> { ["X-Test"] = "v" }));

        // 409 and 401 get their own messages carrying the code in parentheses, while other codes
        // such as 404 fall under the general network-failure message.
        var conflict = await Assert.ThrowsAsync<UserFriendlyException>(() => http.SendGetAsync(url + "/status/409"));
        Assert.Contains("(409)", conflict.Message);
        var unauthorized = await Assert.ThrowsAsync<UserFriendlyException>(() => http.SendPostAsync(url + "/status/401", "{}"));
        Assert.Contains("(401)", unauthorized.Message);
        var notFound = await Assert.ThrowsAsync<UserFriendlyException>(() => http.SendGetAsync(url + "/status/404"));
        Assert.StartsWith("网络请求失败：", notFound.Message);
        Assert.Contains("404", notFound.Message);
    }

    [Fact]
    public async Task Send_returns_call_results_of_each_kind_and_ensure_ok_throws_on_failure()
    {
        using var app = TestApp.Create();
        await using var server = await StartDownstreamAsync();
        var url = server.Urls.First();
        var http = app.Get<IHttpClientService>();

        var ok = await http.SendGetResultAsync(url + "/text", "a=1");
        Assert.True(ok.IsSuccess);
        Assert.Equal((200, "hello?a=1"), (ok.StatusCode, ok.Body));
        // On success EnsureOk returns the same result, so it can be chained.
        Assert.Same(ok, ok.EnsureOk());

        var posted = await http.SendPostResultAsync(url + "/echo", "{}", headers: new Dictionary<string, string> { ["X-Test"] = "h" });
        // With no content type given, POST sends JSON in utf-8.
        Assert.Equal("{}|h|application/json; charset=utf-8", posted.Body);

        var notFound = await http.SendAsync(HttpMethod.Get, url + "/status/404");
        Assert.False(notFound.IsSuccess);
        // A non-success status is not thrown; it becomes a result with error code http, the status
        // and the body.
        Assert.Equal(("http", 404, "err404"), (notFound.ErrorCode, notFound.StatusCode, notFound.Body));
        Assert.Equal("下游返回 HTTP 404 NotFound", notFound.Message);
        // The message joins the action plus 失败, the result message, the status in parentheses and
        // the body, and the given code becomes the exception code.
        var thrown = Assert.Throws<UserFriendlyException>(() => notFound.EnsureOk("同步厂家", "ERR:SYNC"));
        Assert.Equal("同步厂家失败：下游返回 HTTP 404 NotFound（HTTP 404） 响应：err404", thrown.Message);
        Assert.Equal("ERR:SYNC", thrown.Code);

        // The 200 ms per-call timeout ends the call long before /slow answers, and no HTTP
        // response is recorded.
        var timedOut = await http.SendGetResultAsync(url + "/slow", timeout: TimeSpan.FromMilliseconds(200));
        Assert.True(timedOut.IsTimeout);
        Assert.False(timedOut.HasHttpResponse);

        // The caller's own cancellation is "cancelled" even when a per-call timeout is also given.
        var cancelled = await http.SendPostResultAsync(url + "/echo", "{}", timeout: TimeSpan.FromSeconds(5),
            cancellationToken: new CancellationToken(true));
        Assert.True(cancelled.IsCancelled);
    }

    [Fact]
    public async Task Send_reports_network_and_unexpected_failures_and_string_calls_wrap_or_pass_them()
    {
        using var refused = new ThrowingFactory(new HttpRequestException(HttpRequestError.ConnectionError, "refused"));
        var service = new HttpClientService(refused, NullLogger<HttpClientService>.Instance);
        var network = await service.SendAsync(HttpMethod.Get, "http://127.0.0.1/x");
        // Network failures have status 0 because no response arrived, and they keep the original
        // exception.
        Assert.Equal(("network", "refused", 0), (network.ErrorCode, network.Message, network.StatusCode));
        Assert.IsType<HttpRequestException>(network.Exception);
        Assert.Equal("网络请求失败：refused", (await Assert.ThrowsAsync<UserFriendlyException>(() => service.SendGetAsync("http://127.0.0.1/x"))).Message);

        using var broken = new ThrowingFactory(new InvalidOperationException("boom"));
        service = new HttpClientService(broken, NullLogger<HttpClientService>.Instance);
        var unexpected = await service.SendAsync(HttpMethod.Get, "http://127.0.0.1/x");
        // Any other exception type is classed as unexpected.
        Assert.Equal(("unexpected", "boom"), (unexpected.ErrorCode, unexpected.Message));
        Assert.Equal("服务请求失败：boom", (await Assert.ThrowsAsync<UserFriendlyException>(() => service.SendPostAsync("http://127.0.0.1/x", "{}"))).Message);

        // An already-cancelled token is not wrapped: OperationCanceledException reaches the
        // caller.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => service.SendGetAsync("http://127.0.0.1/x", null, new CancellationToken(true)));
        // Relative and blank URLs are refused as user-facing errors, while GetHttpClient itself
        // throws ArgumentException for text that is not a URL.
        await Assert.ThrowsAsync<UserFriendlyException>(() => service.SendGetAsync("/relative"));
        await Assert.ThrowsAsync<UserFriendlyException>(() => service.SendAsync(HttpMethod.Get, " "));
        Assert.Throws<ArgumentException>(() => service.GetHttpClient("not a url"));
    }

    [Fact]
    public void Wrap_maps_each_exception_kind_by_its_outermost_type()
    {
        // Keeps only the message of the wrapped exception.
        static string Wrap(Exception ex, string url = null) => HttpRequestExceptionHelper.Wrap(ex, url).Message;

        // A Polly timeout's message ends with the URL, while TaskCanceledException gets a fixed
        // message without it.
        Assert.EndsWith("请稍后重试！http://u", Wrap(new TimeoutRejectedException(), "http://u"));
        Assert.Equal("服务请求已取消或超时，请稍后重试！", Wrap(new TaskCanceledException(), "http://u"));
        Assert.StartsWith("请求冲突(409)", Wrap(new HttpRequestException("x", null, System.Net.HttpStatusCode.Conflict)));
        Assert.StartsWith("请求在线服务未授权(401)", Wrap(new HttpRequestException("x", null, System.Net.HttpStatusCode.Unauthorized)));
        // Status codes other than 409 and 401, and exceptions with no status, give the network
        // message with the exception's own text.
        Assert.Equal("网络请求失败：x", Wrap(new HttpRequestException("x", null, System.Net.HttpStatusCode.BadRequest)));
        Assert.Equal("网络请求失败：y", Wrap(new HttpRequestException("y")));
        // Only the outermost type counts, so a plain Exception wrapping a Polly timeout is a
        // general failure.
        Assert.Equal("服务请求失败：outer", Wrap(new Exception("outer", new TimeoutRejectedException())));
    }

    [Fact]
    public void EnsureOk_builds_the_message_from_action_code_status_and_a_cut_body()
    {
        // A failure with no status: EnsureOk falls back to 调用接口 when the action is blank, and the
        // message is just the error code.
        var noResponse = ApiCallResult.Failure("GET", "u", "network", null, 1);
        Assert.Equal("调用接口失败：network", Assert.Throws<UserFriendlyException>(() => noResponse.EnsureOk(" ")).Message);

        // Status 499 has no reason name, so the message shows only HTTP 499.
        var longBody = ApiCallResult.HttpError("GET", "u", 499, new string('b', 600), 1);
        var message = Assert.Throws<UserFriendlyException>(() => longBody.EnsureOk("取数")).Message;
        // The 600-character body is cut to its first 500 characters in the message.
        Assert.Equal("取数失败：下游返回 HTTP 499（HTTP 499） 响应：" + new string('b', 500), message);
    }
}
