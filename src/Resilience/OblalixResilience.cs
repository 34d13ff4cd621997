/*
 * Attaches a named Polly pipeline from Microsoft.Extensions.Http.Resilience to an HTTP client
 * builder, configured from OblalixResilienceOptions and a per-client suffix. Strategies wrap in
 * the order they are added: concurrency limiter, total timeout, retry, circuit breaker, then
 * per-attempt timeout, so each retry attempt passes through the breaker and gets its own timeout.
 * ShouldRetry decides from the status code, the request method, RetryScope and the kind of
 * connection error, while ShouldBreak counts 5xx, 408, transport errors and attempt timeouts as
 * breaker failures. Breaker open and close events go to OblalixResilienceLog when a logger factory
 * is available.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.RateLimiting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.CircuitBreaker;
using Polly.Retry;
using Polly.Timeout;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation.Resilience;

/// <summary>
/// 把 Polly 韧性管道接到一个具名 client 上。
/// </summary>
public static class OblalixResilience
{
    /// <summary>
    /// 具名 pipeline 的名称前缀。pipeline 名必须全应用唯一：多个 client 共用一个 pipeline
    /// 实例会把断路器/隔板状态串在一起，把单个下游的故障放大成全局故障。
    /// </summary>
    public const string PipelineNamePrefix = "oblalix-http";

    public static IHttpClientBuilder AddOblalixResilience(
        this IHttpClientBuilder builder,
        OblalixResilienceOptions options,
        string pipelineSuffix)
    {
        // With Enabled false no handler is added, so the client runs with none of the strategies
        // below.
        if (!options.Enabled)
        {
            return builder;
        }

        // For example, suffix "crm" gives "oblalix-http:crm". A blank suffix gives the bare
        // prefix, so two blank-suffix clients would share one name.
        var pipelineName = string.IsNullOrWhiteSpace(pipelineSuffix)
            ? PipelineNamePrefix
            : $"{PipelineNamePrefix}:{pipelineSuffix}";

        builder.AddResilienceHandler(pipelineName, (pipeline, handlerContext) =>
        {
            // The logger is null when no ILoggerFactory is registered, and the breaker callbacks
            // then skip logging.
            var logger = handlerContext.ServiceProvider
                .GetService<ILoggerFactory>()?
                .CreateLogger(OblalixResilienceLog.CategoryName);

            // Label used in breaker logs: the suffix itself, or the prefix when the suffix is
            // blank.
            var downstream = string.IsNullOrWhiteSpace(pipelineSuffix)
                ? PipelineNamePrefix
                : pipelineSuffix;

            // 1) 隔板：先限并发，超限直接拒绝（快速失败），保护调用方线程/连接池。
            //    放在最外层（最先执行），被拒绝的请求不会进入重试/熔断。
            if (options.Bulkhead.Enabled)
            {
                // Up to PermitLimit calls run at once and up to QueueLimit wait; further calls are
                // rejected without reaching the inner strategies.
                pipeline.AddConcurrencyLimiter(new ConcurrencyLimiterOptions
                {
                    PermitLimit = options.Bulkhead.PermitLimit,
                    QueueLimit = options.Bulkhead.QueueLimit
                });
            }

            // 2) 总超时：覆盖包括重试在内的整体耗时。
            //    注意：总超时必须大于（最坏次数 × 单次超时），否则重试还没耗完就被总超时掐掉。
            if (options.TotalTimeout > TimeSpan.Zero)
            {
                // A zero or negative TotalTimeout skips this stage, while the per-attempt timeout
                // at the end is always added.
                pipeline.AddTimeout(new TimeoutStrategyOptions
                {
                    Timeout = options.TotalTimeout
                });
            }

            // 3) 重试：指数退避 + 抖动；幂等范围由 RetryScope 决定。
            pipeline.AddRetry(new HttpRetryStrategyOptions
            {
                MaxRetryAttempts = options.MaxRetryAttempts,
                BackoffType = DelayBackoffType.Exponential,
                Delay = options.RetryBaseDelay,
                UseJitter = true, // 抖动避免重试风暴（惊群）
                ShouldHandle = args => ValueTask.FromResult(ShouldRetry(args.Outcome, options))
            });

            // 4) 熔断：统计近 SamplingDuration 内的失败率，超阈值直接断开一段时间。
            if (options.CircuitBreaker.Enabled)
            {
                // Because the breaker sits inside retry, every attempt is counted; an open
                // circuit's rejection is not an HttpRequestException, so ShouldRetry does not
                // retry it.
                pipeline.AddCircuitBreaker(new HttpCircuitBreakerStrategyOptions
                {
                    FailureRatio = options.CircuitBreaker.FailureRatio,
                    MinimumThroughput = options.CircuitBreaker.MinimumThroughput,
                    SamplingDuration = options.CircuitBreaker.SamplingDuration,
                    BreakDuration = options.CircuitBreaker.BreakDuration,
                    // 只把“服务不健康”的结果计入失败率。
                    ShouldHandle = args => ValueTask.FromResult(ShouldBreak(args.Outcome)),
                    OnOpened = args =>
                    {
                        if (logger != null)
                        {
                            OblalixResilienceLog.CircuitOpened(
                                logger,
                                downstream,
                                DescribeOutcome(args.Outcome),
                                args.BreakDuration.TotalSeconds,
                                args.IsManual);
                        }
                        return ValueTask.CompletedTask;
                    },
                    OnClosed = args =>
                    {
                        if (logger != null)
                        {
                            OblalixResilienceLog.CircuitClosed(
                                logger,
                                downstream,
                                args.IsManual,
                                DescribeOutcome(args.Outcome));
                        }
                        return ValueTask.CompletedTask;
                    }
                });
            }

            // 5) 单次超时：放在最内层，约束“单次调用”而不是重试总和。
            pipeline.AddTimeout(options.AttemptTimeout);
        });

        return builder;
    }

    /// <summary>
    /// 是否触发重试。网络异常与可重试的状态码都会触发（仅在调用方允许时）。
    /// </summary>
    private static bool ShouldRetry(Outcome<HttpResponseMessage> outcome, OblalixResilienceOptions options)
    {
        // Responses are checked first: only 5xx or 408 can be retried, and then the scope decides.
        if (outcome.Result is HttpResponseMessage response)
        {
            if (!IsTransientStatus(response))
            {
                return false;
            }

            if (options.RetryScope == RetryScope.All)
            {
                return true;
            }

            var method = response.RequestMessage?.Method;
            if (method is null)
            {
                return false; // 拿不到方法就宁可不重试，避免误伤非幂等请求
            }

            // Example under Idempotent scope: GET or PUT returning 503 retries, while POST
            // returning 503 does not; any scope other than All or Idempotent allows only GET, HEAD
            // and OPTIONS.
            return options.RetryScope == RetryScope.Idempotent
                ? IsIdempotent(method)
                : IsSafe(method);
        }

        // 网络层异常：仅“连接阶段失败”（DNS 解析、建立连接）安全可重试。
        if (outcome.Exception is HttpRequestException httpException)
        {
            // With All, every HttpRequestException retries regardless of method or error kind.
            if (options.RetryScope == RetryScope.All)
            {
                return true;
            }

            // Otherwise only connection and name-resolution failures retry, for any method; other
            // HttpRequestError kinds do not.
            return httpException.HttpRequestError is HttpRequestError.ConnectionError
                or HttpRequestError.NameResolutionError;
        }

        // Anything else, including the per-attempt TimeoutRejectedException, is not retried,
        // although ShouldBreak still counts it.
        return false;
    }

    /// <summary>
    /// 是否计入熔断失败率。超时（TimeoutRejectedException）与瞬时故障（5xx/408/网络异常）都算“服务不健康”。
    /// </summary>
    private static bool ShouldBreak(Outcome<HttpResponseMessage> outcome)
    {
        // The breaker sees attempt timeouts from the strategy inside it; 4xx statuses other than
        // 408, such as 429, are not counted.
        return outcome.Exception is TimeoutRejectedException || IsTransient(outcome);
    }

    private static bool IsTransient(Outcome<HttpResponseMessage> outcome)
    {
        // Any HttpRequestException counts, unlike ShouldRetry, which limits scopes other than All
        // to connection and name-resolution errors.
        if (outcome.Exception is HttpRequestException)
        {
            return true;
        }

        return outcome.Result is HttpResponseMessage response && IsTransientStatus(response);
    }

    private static bool IsTransientStatus(HttpResponseMessage response)
    {
        // 5xx 服务端故障 / 408 RequestTimeout
        return (int)response.StatusCode >= 500
               || response.StatusCode == HttpStatusCode.RequestTimeout;
    }

    private static string DescribeOutcome(Outcome<HttpResponseMessage>? outcome)
    {
        // A null outcome comes from manual breaker operations.
        if (outcome is null)
        {
            return "无（人工操作）";
        }

        if (outcome.Value.Exception is not null)
        {
            return outcome.Value.Exception.GetType().Name;
        }

        // Example: a 503 response gives "HTTP 503"; an outcome with neither an exception nor a
        // response gives a placeholder.
        return outcome.Value.Result is HttpResponseMessage response
            ? $"HTTP {(int)response.StatusCode}"
            : "无";
    }

    /// <summary>安全方法：GET/HEAD/OPTIONS。</summary>
    private static bool IsSafe(HttpMethod method)
    {
        // HttpMethod.Equals compares method names, so a PATCH request, for example, is neither
        // safe nor idempotent here.
        return HttpMethod.Get.Equals(method)
               || HttpMethod.Head.Equals(method)
               || HttpMethod.Options.Equals(method);
    }

    /// <summary>幂等方法：安全方法 + PUT/DELETE/TRACE。</summary>
    private static bool IsIdempotent(HttpMethod method)
    {
        return IsSafe(method)
               || HttpMethod.Put.Equals(method)
               || HttpMethod.Delete.Equals(method)
               || HttpMethod.Trace.Equals(method);
    }
}
