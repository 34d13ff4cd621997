/*
 * Tests the handler that sets Authorization and __tenant on outgoing calls, resolved from the ABP
 * test app and wrapped around a capture handler so each request can be read after the handler has
 * changed its headers. The incoming request is simulated through IHttpContextAccessor. The first
 * test walks through three cases in order: forwarding a user bearer, a refused app-token fetch,
 * then a fetched token that is cached. The second test pins which headers win when the incoming
 * and outgoing requests both carry one.
 */
using AuthServer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Volo.Abp;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation.Tests;

public class RemoteServiceTokenHandlerTests
{
    /// <summary>
    /// Innermost handler: keeps the last request it saw and answers 200 itself, so the port-9 URLs
    /// are never contacted.
    /// </summary>
    private sealed class CaptureHandler : HttpMessageHandler
    {
        public HttpRequestMessage Last;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            Last = request;
            return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK));
        }
    }

    /// <summary>
    /// The inner handler is assigned before the client sends anything, because a delegating
    /// handler's InnerHandler cannot be changed once it has started sending.
    /// </summary>
    private static (HttpClient Client, CaptureHandler Capture) ClientOver(IAbpApplicationWithInternalServiceProvider app)
    {
        var capture = new CaptureHandler();
        var handler = app.Get<RemoteServiceTokenHandler>();
        handler.InnerHandler = capture;
        return (new HttpClient(handler), capture);
    }

    private static void SetIncoming(IAbpApplicationWithInternalServiceProvider app, string authorization)
    {
        var context = new DefaultHttpContext();
        context.Request.Headers.Authorization = authorization;
        // A null header removes the HttpContext entirely, which simulates a call made outside any
        // request rather than a request without the header.
        app.Get<IHttpContextAccessor>().HttpContext = authorization == null ? null : context;
    }

    [Fact]
    public async Task Forwards_bearer_else_fetches_and_caches_an_app_token_and_adds_tenant()
    {
        using var app = TestApp.Create();
        await using var auth = await TokenEndpoint.StartAsync("app", "secret");
        var config = app.Get<IConfiguration>();
        // The authority is given a trailing slash after the token endpoint's base address.
        config["AuthServer:Authority"] = auth.BaseAddress + "/";
        config["AuthServer:AppClientId"] = "app";
        var (client, capture) = ClientOver(app);
        var tenant = Guid.NewGuid();

        SetIncoming(app, "Bearer user-token");
        using (app.Get<ICurrentTenant>().Change(tenant))
        {
            // An incoming bearer is forwarded as it is, and the tenant travels as a single
            // __tenant value; the token endpoint stays untouched, so Requests is 0.
            await client.GetAsync("http://127.0.0.1:9/a");
        }
        Assert.Equal("Bearer user-token", capture.Last.Headers.Authorization?.ToString());
        Assert.Equal(tenant.ToString(), Assert.Single(capture.Last.Headers.GetValues("__tenant")));
        Assert.Equal(0, auth.Requests);

        // The token cache is static, so the refused secret must come before the first success.
        SetIncoming(app, null);
        // The refused fetch counts as one request but leaves the call without Authorization, and
        // no tenant scope is active, so no __tenant header is sent either.
        config["AuthServer:AppClientSecret"] = "wrong";
        await client.GetAsync("http://127.0.0.1:9/b");
        Assert.Null(capture.Last.Headers.Authorization);
        Assert.False(capture.Last.Headers.Contains("__tenant"));
        Assert.Equal(1, auth.Requests);

        config["AuthServer:AppClientSecret"] = "secret";
        await client.GetAsync("http://127.0.0.1:9/c");
        Assert.Equal("Bearer " + auth.LastToken, capture.Last.Headers.Authorization?.ToString());
        // The second call reuses the token fetched for /c, so the endpoint total stays at 2.
        await client.GetAsync("http://127.0.0.1:9/d");
        Assert.Equal("Bearer " + auth.LastToken, capture.Last.Headers.Authorization?.ToString());
        Assert.Equal(2, auth.Requests);
    }

    [Fact]
    public async Task Only_a_bearer_header_is_forwarded_an_outgoing_bearer_is_kept_and_tenant_replaces()
    {
        using var app = TestApp.Create();
        var (client, capture) = ClientOver(app);

        // No AuthServer settings: no app token is fetched, so a non-Bearer incoming header leaves none.
        SetIncoming(app, "Basic dXNlcg==");
        await client.GetAsync("http://127.0.0.1:9/a");
        Assert.Null(capture.Last.Headers.Authorization);

        // The scheme is matched without regard to case, and the header is passed on with its
        // original text.
        SetIncoming(app, "bearer lower");
        await client.GetAsync("http://127.0.0.1:9/b");
        Assert.Equal("bearer lower", capture.Last.Headers.Authorization?.ToString());

        SetIncoming(app, "Bearer in");
        var basic = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:9/basic");
        basic.Headers.Authorization = new("Basic", "abc");
        // The outgoing Basic header is replaced by the incoming bearer, leaving exactly one
        // Authorization value.
        await client.SendAsync(basic);
        Assert.Equal("Bearer in", Assert.Single(capture.Last.Headers.GetValues("Authorization")));

        var tenant = Guid.NewGuid();
        var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:9/c");
        request.Headers.Authorization = new("Bearer", "own");
        request.Headers.Add("__tenant", "old");
        using (app.Get<ICurrentTenant>().Change(tenant))
        {
            // A bearer already on the outgoing request is kept instead of the incoming one, while
            // the stale __tenant value is replaced by the current tenant.
            await client.SendAsync(request);
        }
        Assert.Equal("Bearer own", capture.Last.Headers.Authorization?.ToString());
        Assert.Equal(tenant.ToString(), Assert.Single(capture.Last.Headers.GetValues("__tenant")));
    }
}
