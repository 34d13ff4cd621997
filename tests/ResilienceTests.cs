/*
 * Checks the resilience pipeline that AddOblalixResilience adds to a named HttpClient, built in a
 * fresh ServiceCollection around a scripted primary handler. StubHandler counts attempts and
 * chooses each response by its zero-based attempt index, so retries can be observed directly. The
 * tests cover which methods, statuses and errors are retried under each RetryScope, the difference
 * between the attempt timeout and the total timeout, what trips the circuit breaker, the bulkhead
 * limit, and a disabled pipeline. A 2 ms retry delay keeps the runs short.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Oblalix.Web.Foundation.Resilience;
using Polly.CircuitBreaker;
using Polly.RateLimiting;
using Polly.Timeout;

namespace Oblalix.Web.Foundation.Tests;

public class ResilienceTests
{
    /// <summary>
    /// The send delegate receives the request, the zero-based attempt index and the token; Calls
    /// counts every attempt made through this instance.
    /// </summary>
    private sealed class StubHandler(Func<HttpRequestMessage, int, CancellationToken, Task<HttpResponseMessage>> send) : HttpMessageHandler
    {
        public int Calls;

        /// <summary>
        /// Attempt n gets statuses[n], and the last status repeats once the list runs out; with
        /// (503, 408, 200), attempts 0, 1 and 2 get those three, and any later attempt gets 200.
        /// </summary>
        public StubHandler(params HttpStatusCode[] statuses)
            : this((_, n, _) => Task.FromResult(new HttpResponseMessage(statuses[Math.Min(n, statuses.Length - 1)])))
        {
        }

        // Like a real primary handler, the response carries its request (the retry reads its method).
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            // Interlocked.Increment returns the new count, so subtracting 1 gives the zero-based
            // index, and concurrent attempts in the bulkhead test still get distinct indexes.
            var response = await send(request, Interlocked.Increment(ref Calls) - 1, ct);
            response.RequestMessage = request;
            return response;
        }
    }

    /// <summary>
    /// The configure callback runs after these defaults, so a test can override any of them. Each
    /// call builds its own service provider, so breaker and limiter state never carry over from one
    /// client to the next.
    /// </summary>
    private static HttpClient ClientOver(StubHandler handler, Action<OblalixResilienceOptions> configure = null)
    {
        var options = new OblalixResilienceOptions
        {
            RetryBaseDelay = TimeSpan.FromMilliseconds(2),
            AttemptTimeout = TimeSpan.FromSeconds(5),
            TotalTimeout = TimeSpan.FromSeconds(10)
        };
        configure?.Invoke(options);
        var services = new ServiceCollection();
        services.AddHttpClient("downstream")
            .ConfigurePrimaryHttpMessageHandler(() => handler)
            .AddOblalixResilience(options, "downstream");
        return services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>().CreateClient("downstream");
    }

    /// <summary>
    /// Completes only when the token is cancelled, so a timeout is the only way out; the null
    /// return is never reached.
    /// </summary>
    private static async Task<HttpResponseMessage> Hang(CancellationToken ct)
    {
        await Task.Delay(Timeout.Infinite, ct);
        return null;
    }

    /// <summary>
    /// HttpRequestException is swallowed so that a failing send still reports its attempt count;
    /// any other exception propagates.
    /// </summary>
    private static async Task<int> CallsFor(RetryScope scope, HttpMethod method, Func<HttpRequestMessage, int, CancellationToken, Task<HttpResponseMessage>> send)
    {
        var handler = new StubHandler(send);
        var client = ClientOver(handler, o => o.RetryScope = scope);
        try
        {
            await client.SendAsync(new HttpRequestMessage(method, "http://127.0.0.1:9/x"));
        }
        catch (HttpRequestException)
        {
        }
        return handler.Calls;
    }

    [Fact]
    public async Task Named_client_retries_a_transient_get_until_it_succeeds()
    {
        // 503 and 408 both count as transient, so the third attempt returns 200 to the caller.
        var handler = new StubHandler(HttpStatusCode.ServiceUnavailable, HttpStatusCode.RequestTimeout, HttpStatusCode.OK);
        var client = ClientOver(handler);

        var response = await client.GetAsync("http://127.0.0.1:9/x");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(3, handler.Calls);
    }

    [Fact]
    public async Task Retry_follows_the_scope_for_statuses_and_only_connection_errors_outside_all()
    {
        Func<HttpRequestMessage, int, CancellationToken, Task<HttpResponseMessage>> status503 =
            (_, _, _) => Task.FromResult(new HttpResponseMessage(HttpStatusCode.ServiceUnavailable));
        Func<HttpRequestMessage, int, CancellationToken, Task<HttpResponseMessage>> status404 =
            (_, _, _) => Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
        Func<HttpRequestError, Func<HttpRequestMessage, int, CancellationToken, Task<HttpResponseMessage>>> failing =
            error => (_, _, _) => Task.FromException<HttpResponseMessage>(new HttpRequestException(error, "failed"));

        // MaxRetryAttempts is 2 by default: 3 calls when retried, 1 when not.
        Assert.Equal(3, await CallsFor(RetryScope.Safe, HttpMethod.Get, status503));
        // Under Safe only GET is retried on a 503; PUT and POST each make one attempt.
        Assert.Equal(1, await CallsFor(RetryScope.Safe, HttpMethod.Put, status503));
        Assert.Equal(1, await CallsFor(RetryScope.Safe, HttpMethod.Post, status503));
        Assert.Equal(3, await CallsFor(RetryScope.Idempotent, HttpMethod.Put, status503));
        Assert.Equal(3, await CallsFor(RetryScope.Idempotent, HttpMethod.Delete, status503));
        // Idempotent adds PUT and DELETE but still leaves out POST.
        Assert.Equal(1, await CallsFor(RetryScope.Idempotent, HttpMethod.Post, status503));
        Assert.Equal(3, await CallsFor(RetryScope.All, HttpMethod.Post, status503));
        // Even under All a 404 is not retried.
        Assert.Equal(1, await CallsFor(RetryScope.All, HttpMethod.Post, status404));

        // Connection and name-resolution failures are retried under Safe whatever the method,
        // including POST, while ResponseEnded is retried only under All.
        Assert.Equal(3, await CallsFor(RetryScope.Safe, HttpMethod.Post, failing(HttpRequestError.ConnectionError)));
        Assert.Equal(3, await CallsFor(RetryScope.Safe, HttpMethod.Get, failing(HttpRequestError.NameResolutionError)));
        Assert.Equal(1, await CallsFor(RetryScope.Safe, HttpMethod.Get, failing(HttpRequestError.ResponseEnded)));
        Assert.Equal(3, await CallsFor(RetryScope.All, HttpMethod.Post, failing(HttpRequestError.ResponseEnded)));
    }

    [Fact]
    public async Task Attempt_timeout_is_not_retried_and_total_timeout_caps_all_attempts()
    {
        var slow = new StubHandler((_, _, ct) => Hang(ct));
        // With scope All and a 50 ms attempt timeout there is still only one call, so the attempt
        // timeout is not retried; the exception's Timeout shows which timer fired.
        var client = ClientOver(slow, o => { o.RetryScope = RetryScope.All; o.AttemptTimeout = TimeSpan.FromMilliseconds(50); });
        var attempt = await Assert.ThrowsAsync<TimeoutRejectedException>(() => client.GetAsync("http://127.0.0.1:9/x"));
        Assert.Equal(TimeSpan.FromMilliseconds(50), attempt.Timeout);
        Assert.Equal(1, slow.Calls);

        var slow2 = new StubHandler((_, _, ct) => Hang(ct));
        // The 100 ms total timeout is shorter than the 2 s attempt timeout, so the total timer
        // fires first and reports 100 ms.
        client = ClientOver(slow2, o => { o.AttemptTimeout = TimeSpan.FromSeconds(2); o.TotalTimeout = TimeSpan.FromMilliseconds(100); });
        var total = await Assert.ThrowsAsync<TimeoutRejectedException>(() => client.GetAsync("http://127.0.0.1:9/x"));
        Assert.Equal(TimeSpan.FromMilliseconds(100), total.Timeout);
    }

    [Fact]
    public async Task Circuit_breaker_opens_on_5xx_and_timeouts_but_not_on_4xx()
    {
        void Breaker(OblalixResilienceOptions o)
        {
            // Polly's minimums: throughput 2, sampling and break 500 ms.
            o.CircuitBreaker.MinimumThroughput = 2;
            // Five-second sampling and break windows keep the breaker open for the whole test, and
            // the 50 ms attempt timeout keeps the hanging call short.
            o.CircuitBreaker.SamplingDuration = TimeSpan.FromSeconds(5);
            o.CircuitBreaker.BreakDuration = TimeSpan.FromSeconds(5);
            o.AttemptTimeout = TimeSpan.FromMilliseconds(50);
        }

        var notFound = new StubHandler(HttpStatusCode.NotFound);
        var client = ClientOver(notFound, Breaker);
        // Three 404s all reach the handler without a BrokenCircuitException, because 4xx responses
        // do not count as failures.
        for (var i = 0; i < 3; i++)
        {
            await client.PostAsync("http://127.0.0.1:9/x", null);
        }
        Assert.Equal(3, notFound.Calls);

        // POST is not retried under Safe, so each call is one attempt: a 503, then a timeout.
        var failing = new StubHandler((_, n, ct) => n == 0 ? Task.FromResult(new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)) : Hang(ct));
        // Attempt 0 returns 503 to the caller and attempt 1 hangs until the attempt timeout. These
        // two failures meet the throughput of 2 within the sampling window, so the third call is
        // rejected before it reaches the handler, which leaves Calls at 2.
        client = ClientOver(failing, Breaker);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await client.PostAsync("http://127.0.0.1:9/x", null)).StatusCode);
        await Assert.ThrowsAsync<TimeoutRejectedException>(() => client.PostAsync("http://127.0.0.1:9/x", null));
        await Assert.ThrowsAsync<BrokenCircuitException>(() => client.PostAsync("http://127.0.0.1:9/x", null));
        Assert.Equal(2, failing.Calls);
    }

    [Fact]
    public async Task Bulkhead_rejects_a_call_beyond_permit_and_queue_and_disabled_options_add_nothing()
    {
        // The first call waits on this source inside the handler, which holds the single permit.
        var release = new TaskCompletionSource<HttpResponseMessage>();
        var blocking = new StubHandler((_, _, _) => release.Task);
        var client = ClientOver(blocking, o => { o.Bulkhead.PermitLimit = 1; o.Bulkhead.QueueLimit = 0; });
        var first = client.GetAsync("http://127.0.0.1:9/x");
        // Waits up to 2 s until the first call is inside the handler, so the permit is taken
        // before the second call starts.
        SpinWait.SpinUntil(() => blocking.Calls == 1, 2000);
        // With no queue slot the second call is rejected and never reaches the handler, so Calls
        // stays at 1.
        await Assert.ThrowsAsync<RateLimiterRejectedException>(() => client.GetAsync("http://127.0.0.1:9/x"));
        release.SetResult(new HttpResponseMessage(HttpStatusCode.OK));
        Assert.Equal(HttpStatusCode.OK, (await first).StatusCode);
        Assert.Equal(1, blocking.Calls);

        // A zero attempt timeout would fail Polly's validation if any pipeline were built.
        var plain = new StubHandler(HttpStatusCode.ServiceUnavailable);
        // With Enabled false the 503 comes back after one call and is not retried.
        client = ClientOver(plain, o => { o.Enabled = false; o.AttemptTimeout = TimeSpan.Zero; });
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await client.GetAsync("http://127.0.0.1:9/x")).StatusCode);
        Assert.Equal(1, plain.Calls);
    }
}
