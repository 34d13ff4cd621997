/*
 * Configuration for a resilience pipeline on named HTTP clients: retry, per-attempt and total
 * timeouts, a circuit breaker and a bulkhead. Each nested options object is created by default, so
 * it is not null unless set so.
 */
using System;

namespace Oblalix.Web.Foundation.Resilience;

/// <summary>
/// 命名客户端弹性管道配置。
/// </summary>
public class OblalixResilienceOptions
{
    /// <summary>
    /// 重试作用域，默认 Safe。
    /// </summary>
    public RetryScope RetryScope { get; set; } = RetryScope.Safe;

    public bool Enabled { get; set; } = true;

    public int MaxRetryAttempts { get; set; } = 2;

    public TimeSpan RetryBaseDelay { get; set; } = TimeSpan.FromSeconds(1);

    public TimeSpan AttemptTimeout { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>
    /// With the defaults, two full 30-second attempts already use the whole 60-second total.
    /// </summary>
    public TimeSpan TotalTimeout { get; set; } = TimeSpan.FromSeconds(60);

    public OblalixCircuitBreakerOptions CircuitBreaker { get; set; } = new();

    public OblalixBulkheadOptions Bulkhead { get; set; } = new();
}

/// <summary>隔舱（并发容量限制）。</summary>
public class OblalixBulkheadOptions
{
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// By default 100 calls may run at once and 100 more may wait, 200 in all.
    /// </summary>
    public int PermitLimit { get; set; } = 100;

    public int QueueLimit { get; set; } = 100;
}

/// <summary>
/// 熔断（默认开启）。
/// </summary>
public class OblalixCircuitBreakerOptions
{
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// FailureRatio is a fraction; 0.5 means half of the sampled calls.
    /// </summary>
    public double FailureRatio { get; set; } = 0.5;

    public int MinimumThroughput { get; set; } = 10;

    public TimeSpan SamplingDuration { get; set; } = TimeSpan.FromSeconds(30);

    public TimeSpan BreakDuration { get; set; } = TimeSpan.FromSeconds(15);
}
